/*
 * Owns every offer, keeps a side-panel view for each active one, and persists the whole set.
 * Server data flows through ProcessServerOffersData, which creates or updates offers matched by id
 * and type. Each offer's state changes call RefreshOfferViews, which adds or removes views. The
 * first server batch also opens windows for offers that are already active, unless LockOfferWindow
 * is set. Tick advances each offer and passes its remaining time to its view. Store and Restore
 * save direct and in-game offers in two separate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;

public class OfferManager : BaseManager, IStorable, ITickable
{
	private List<Offer> m_Offers  = new List<Offer>();
	/// <summary>
	/// Only active offers have an entry here; RefreshOfferViews keeps it in step with offer states.
	/// </summary>
	private Dictionary<Offer, UIEventItemBank> m_OfferViews = new Dictionary<Offer, UIEventItemBank>();
	
	public static OfferManager Instance
	{
	    get { return GameManager.Instance != null ? GameManager.Instance.GetManager<OfferManager>() : null; }
	}
	
	/// <summary>
	/// While this is true, neither the first server batch nor a click on an offer view opens an
	/// offer window.
	/// </summary>
	public bool LockOfferWindow { get; set; }
	public bool AnyServerOffersDataProcessed { get; private set; }

    public override void Clear()
    {
        base.Clear();
        m_Offers = new List<Offer>();
        m_OfferViews = new Dictionary<Offer, UIEventItemBank>();
    }
	
	#region Api
	
	public void ProcessServerOffersData(List<OfferData> offersData)
	{
		foreach (OfferData offerData in offersData)
		{
			// An existing offer is reused only when both id and type match, so the same id under
			// the two types gives two separate offers.
			Offer offer = m_Offers.FirstOrDefault(arg => arg.Data.m_Id == offerData.m_Id && arg.Data.m_Type == offerData.m_Type);
			if (offer == null)
			{
				offer = new Offer();
				m_Offers.Add(offer);
				offer.OnStateChanged += OnOfferStateChanged;
			}
			
			// For a new offer inside its window, this can start the offer at once and, through
			// OnStateChanged, refresh the views.
			offer.UpdateOfferData(offerData);
		}
		
		if (AnyServerOffersDataProcessed == false)
		{
			AnyServerOffersDataProcessed = true;
			OnFirstServerOffersDataProcessed();
		}
	}
	
	public void UseOffer(Offer offer)
	{
		offer.ApplyOffer();
	}
	
	#endregion
	
	private void OnFirstServerOffersDataProcessed()
	{
		if (LockOfferWindow == false)
		{
			foreach (Offer offer in m_Offers)
			{
				if (offer.State == OfferState.Active)
				{
					// These windows are enqueued rather than opened directly, unlike windows
					// opened from a view click.
					OpenOfferWindow(offer, true);
				}
			}
		}
		
		// Covers offers whose state did not change in this batch, such as offers that were
		// restored already active.
		RefreshOfferViews();
	}
	
	private void OnOfferStateChanged(Offer sender, OfferState state)
	{
		RefreshOfferViews();
	}

    private void OpenOfferWindow(Offer offer, bool enqueued = false)
	{
		if (offer == null || offer.State != OfferState.Active)
		{
			return;
		}
		
		// In-game offers always use UIOfferWindow. Direct offers choose a window by their first
		// item and open nothing when they have no items.
		if (offer.Data.m_Type == OfferData.OfferType.InGame)
		{
		    if (enqueued)
		    {
                WindowsManager.Instance.EnqueueWindow("UIOfferWindow", offer);
		    }
		    else
		    {
                WindowsManager.Instance.OpenWindow("UIOfferWindow", offer);
            }
		}
		else
		{
			ItemPrice itemPrice = offer.Data.m_Items.FirstOrDefault();
			if (itemPrice != null)
			{
				// These three first-item ids get UIBuyGoldTrainWindow; any other id gets
				// UIOfferWindow.
				if (itemPrice.m_ItemId == 13 || itemPrice.m_ItemId == 1713 || itemPrice.m_ItemId == 2294)
				{
					if (enqueued)
					{
						WindowsManager.Instance.EnqueueWindow("UIBuyGoldTrainWindow", offer);
					}
					else
					{
						WindowsManager.Instance.OpenWindow("UIBuyGoldTrainWindow", offer);
					}
				}
				else
				{
                    if (enqueued)
                    {
						WindowsManager.Instance.EnqueueWindow("UIOfferWindow", offer);
                    }
                    else
                    {
						WindowsManager.Instance.OpenWindow("UIOfferWindow", offer);
                    }
				}
			}
		}
	}
	
	private void RefreshOfferViews()
	{
	    foreach (Offer offer in m_Offers)
	    {
			if (offer.State == OfferState.Active)
			{
				if (m_OfferViews.ContainsKey(offer) == false)
				{
					UIEventItemBank offerView = CreateOfferView(offer);
					// Views are created only for active offers that lack one, so repeated
					// refreshes do not create duplicates.
					m_OfferViews[offer] = offerView;
					offerView.OnItemClicked += OnOfferViewClicked;
					offerView.Show();
				}
			}
			else
			{
				UIEventItemBank offerView;
				if (m_OfferViews.TryGetValue(offer, out offerView))
				{
					m_OfferViews.Remove(offer);
					offerView.Hide();
				}
			}
	    }
	}
	
	private UIEventItemBank CreateOfferView(Offer offer)
	{
		UIEventItemBank itemBank = GUIManager.Instance.LeftHud.EventsPanel.CreateEventItemBank();
		if (offer.Data.m_Items.Count > 0)
		{
			if (offer.Data.m_Type == OfferData.OfferType.DirectInApp)
			{
				// Direct-purchase offers with items carry the fixed -50% label; in-game offers get
				// an empty label.
				itemBank.Init(UIEventItemBank.BackgroundType.BlueBackground, LocMan.GetStr("bank_manager_action"), "-50%", offer.Data.m_Items[0].m_ItemId);
			}
			else
			{
				itemBank.Init(UIEventItemBank.BackgroundType.BlueBackground, LocMan.GetStr("bank_manager_action"), string.Empty, offer.Data.m_Items[0].m_ItemId);
			}
		}
		else
		{
			itemBank.Init(UIEventItemBank.BackgroundType.BlueBackground, LocMan.GetStr("bank_manager_action"), string.Empty);
		}
		
		return itemBank;
	}
	
	private void OnOfferViewClicked(UIEventItem sender)
	{
		if (LockOfferWindow == false)
		{
			foreach (KeyValuePair<Offer, UIEventItemBank> pair in m_OfferViews)
			{
				// The clicked view is matched by reference to find the offer behind it.
				if (pair.Value == sender)
				{
					OpenOfferWindow(pair.Key);
					break;
				}
			}
		}
	}
	
	public void Tick(float deltaTime)
	{
		foreach (Offer offer in m_Offers)
		{
			offer.Tick(deltaTime);
			
			UIEventItemBank offerView;
			if (m_OfferViews.TryGetValue(offer, out offerView))
			{
				// Only offers that have a view get a countdown update.
				offerView.UpdateEvent(offer.RemainTime);
			}
		}
	}
	
	public void Store(Dictionary<string, object> gameData)
	{
		List<object> directOffers = new List<object>(m_Offers.Count);
		List<object> inGameOffers = new List<object>(m_Offers.Count);
		foreach (Offer offer in m_Offers)
		{
			Dictionary<string, object> offerData = new Dictionary<string, object>();
			offer.Store(offerData);
			
			// Each offer is saved in the list for its type, and Restore reads both lists the same
			// way.
			if (offer.Data.m_Type == OfferData.OfferType.DirectInApp)
			{
				directOffers.Add(offerData);
			}
			else if (offer.Data.m_Type == OfferData.OfferType.InGame)
			{
				inGameOffers.Add(offerData);
			}
		}
		
		gameData["direct_offers"] = directOffers;
		gameData["ingame_offers"] = inGameOffers;
	}
	
	public bool Restore(Dictionary<string, object> gameData)
	{
		foreach (object item in gameData.GetList("direct_offers"))
		{
			Dictionary<string, object> offerData = item as Dictionary<string, object>;
			if (offerData != null)
			{
				Offer offer = new Offer();
				// Entries that are not dictionaries or that fail to restore are skipped. Restore
				// builds no views; they appear on the next state change or the first server batch.
				if (offer.Restore(offerData))
				{
					m_Offers.Add(offer);
					offer.OnStateChanged += OnOfferStateChanged;
				}
			}
		}
		
		foreach (object item in gameData.GetList("ingame_offers"))
		{
			Dictionary<string, object> offerData = item as Dictionary<string, object>;
			if (offerData != null)
			{
				Offer offer = new Offer();
				if (offer.Restore(offerData))
				{
					m_Offers.Add(offer);
					offer.OnStateChanged += OnOfferStateChanged;
				}
			}
		}
		
		return true;
	}
}
