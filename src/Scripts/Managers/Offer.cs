/*
 * Tracks the timing and purchase flow of one offer. Server data arrives through UpdateOfferData
 * and saved data through Restore. Tick moves the offer between Active and WaitActivate using
 * Unix-second timestamps. ApplyOffer either starts a store purchase or grants the items directly.
 * Every instance listens for completed billing transactions and grants its items when the product
 * matches its bank service. Store and Restore persist the data and the timers in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class Offer
{
    private OfferState m_State;
    protected OfferData m_Data;
    
    public Offer()
    {
        // Each Offer stays subscribed for its whole lifetime; OnPurchaseComplete matches a
        // purchase to this offer by product id.
        BillingManager.Instance.PurchaseCompleted += OnPurchaseComplete;
    }
    
    public event Action<Offer, OfferState> OnStateChanged;
    
    public OfferData Data
    {
        get { return m_Data; }
    }
    
    public float RemainTime
    {
        get
        {
            int now = (int)Tools.GetUnixTimeInSeconds();
            // Clamped at zero so that a finished offer shows 0 rather than a negative countdown.
            return Mathf.Max(0, FinishOfferTime - now);
        }
    }
    
    public int FinishOfferTime { get; protected set; }
    public int StartCoolDownTime { get; protected set; }
    public int StartOfferTime { get; protected set; }
    
    public OfferState State
    {
        get { return m_State; }
        set
        {
            // Listeners hear only real changes; Restore writes m_State directly and raises
            // nothing.
            if (m_State != value)
            {
                m_State = value;
                
                if (OnStateChanged != null)
                {
                    OnStateChanged(this, m_State);
                }
            }
        }
    }
    
    public void UpdateOfferData(OfferData offerData)
    {
        m_Data = offerData;
        UpdateTimestamps();
    }
    
    public void UpdateTimestamps()
    {
        int now = (int)Tools.GetUnixTimeInSeconds();
        // Both bounds are exclusive: with start 1000 and end 5000, only times 1001 to 4999 count
        // as inside the scheduled window.
        if (now > m_Data.m_StartTimestamp && now < m_Data.m_EndTimestamp)
        {
            FinishOfferTime = m_Data.m_EndTimestamp;
            StartCoolDownTime = m_Data.m_EndTimestamp;
            
            if (State != OfferState.Active)
            {
                // The duration is what is left of the window; for example, now = 2000 gives 3000,
                // so FinishOfferTime lands on 5000.
                StartOffer(Data.m_EndTimestamp - now);
            }
        }
        else
        {
            // Outside the window, the finish time is recomputed from the last start plus the
            // configured duration.
            FinishOfferTime = StartOfferTime + m_Data.m_Duration;
        }
    }
    
    public void StartOffer(int duration)
    {
        if (State != OfferState.Active)
        {
            StartOfferTime = (int)Tools.GetUnixTimeInSeconds();
            FinishOfferTime = StartOfferTime + duration;
            State = OfferState.Active;
        }
    }
    
    protected void FinishOffer()
    {
        if (State == OfferState.Active)
        {
            // The cooldown starts when the offer ends, and Tick restarts the offer once m_TimeOut
            // seconds have passed.
            StartCoolDownTime = (int)Tools.GetUnixTimeInSeconds();
            State = OfferState.WaitActivate;
        }
    }
    
    public void ApplyOffer()
    {
        if (Data.m_Type == OfferData.OfferType.DirectInApp)
        {
            BankService bankService = BankManager.Instance.GetService(Data.m_BankServiceId);
            if (bankService != null)
            {
                // Items for a store purchase are not granted here but later in OnPurchaseComplete,
                // once billing reports the transaction.
                BillingManager.Instance.AddPayment(bankService.GetPlatformSpecificServiceMarketName());
            }
        }
        else if (Data.m_Type == OfferData.OfferType.InGame)
        {
            ProcessOffer();
        }
    }

	private void OnPurchaseComplete(BillingTransaction transaction)
	{
		BankService bankService = BankManager.Instance.GetService(Data.m_BankServiceId);
		if (bankService != null)
        {
			if (transaction.ProductId == bankService.GetPlatformSpecificServiceMarketName())
        	{
            	ProcessOffer();
        	}
        }
	}

    private void ProcessOffer()
    {
        UIPurchaseCompleteWindow.ContextData context = new UIPurchaseCompleteWindow.ContextData();
        foreach (ItemPrice itemPrice in Data.m_Items)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(itemPrice.m_ItemId);
            // The item is listed in the result window even when the player has no inventory slot
            // for it.
            context.m_Items.Add(new ItemPrice() { m_ItemId = itemPrice.m_ItemId, m_Amount = itemPrice.m_Amount });
            
            if (slot != null)
            {
                slot.AddItemsUnlimited(itemPrice.m_Amount);
                slot.Use();
            }
        }

        int now = (int)Tools.GetUnixTimeInSeconds();
        // A single-use offer ends after use only when it is used outside its scheduled window;
        // inside the window it stays active.
        if (now < Data.m_StartTimestamp || now > Data.m_EndTimestamp)
        {
            if (Data.m_SingleUse == true)
            {
                FinishOffer();
            }
        }
		
		if (context.IsEmpty == false)
		{
			WindowsManager.Instance.OpenWindow("UIPurchaseCompleteWindow", context);
		}
    }

    public void Tick(float deltaTime)
    {
        int now = (int)Tools.GetUnixTimeInSeconds();
        if (State == OfferState.Active)
        {
            // The comparison is strictly greater, so the offer is still active during the second
            // equal to FinishOfferTime.
            if (now > FinishOfferTime)
            {
                FinishOffer();
            }
        }
        else if (now > Data.m_StartTimestamp && now < Data.m_EndTimestamp)
        {
            StartOffer(Data.m_EndTimestamp - now);
        }
        else if (now > (StartCoolDownTime + Data.m_TimeOut))
        {
            StartOffer(Data.m_Duration);
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            return;
        }
        
        Dictionary<string, object> offerData = new Dictionary<string, object>();
        Data.Store(offerData);
        
        gameData["offer_data"] = offerData;
        gameData["finish_offer_time"] = FinishOfferTime;
        gameData["start_cooldown_time"] = StartCoolDownTime;
        gameData["start_offer_time"] = StartOfferTime;
        gameData["state"] = (int)State;
    }
    
    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null)
        {
            gameData = new Dictionary<string, object>();
        }
        
        // A fresh OfferData is needed because OfferData.Restore appends items instead of replacing
        // them.
        m_Data = new OfferData();
        if (Data.Restore(gameData.GetData("offer_data")) == false)
        {
            return false;
        }
        
        int finishOfferTime;
        gameData.TryGetInt("finish_offer_time", out finishOfferTime);
        FinishOfferTime = finishOfferTime;
        
        int startCoolDownTime;
        gameData.TryGetInt("start_cooldown_time", out startCoolDownTime);
        StartCoolDownTime = startCoolDownTime;
        
        int startOfferTime;
        gameData.TryGetInt("start_offer_time", out startOfferTime);
        StartOfferTime = startOfferTime;
        
        int state = 0;
        gameData.TryGetInt("state", out state);
        m_State = (OfferState)state;
        
        return true;
    }
}
