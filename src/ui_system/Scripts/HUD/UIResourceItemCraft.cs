/*
 * Displays one required crafting resource as an icon, a name and an amount label that takes the
 * lack colour when the player holds less than required. Init resolves the icon and name from the
 * id, stores the required amount and subscribes once. After that, any money update or inventory
 * add or remove recomputes the label from the stored amount. UpdateAmount reads how much the
 * player holds from the source matching the id: real or game money, transport engines of one type,
 * or an inventory slot plus mine storage. The shortfall decides the colour and format.
 */
using UnityEngine;
using System;
using System.Linq;

public class UIResourceItemCraft : UIResourceItem 
{ 
    /// <summary>
    /// Guards Subscribe so repeated Init calls do not attach the handlers again.
    /// </summary>
    private bool m_Subscribe;

    private void Subscribe()
    {
        if (m_Subscribe)
            return;

        m_Subscribe = true;

        if (m_infoButton != null)
        {
            // The option picks one input style: with hover on, the info button reacts to tooltips;
            // otherwise it reacts to clicks and drags.
            if (RunOptions.Container.UseHover.GetValue())
            {
                m_infoButton.OnTooltipShow += OnInfoButtonTooltip;
            }
            else
            {
				m_infoButton.OnButtonClick += OnInfoButtonClicked;
				m_infoButton.OnButtonDrag += OnInfoButtonDrag;
			}
        }

		if(m_FindButton)
		{
			m_FindButton.OnButtonClick += OnFindButtonClicked;
			m_FindButton.gameObject.SetActive(m_EnableFindButton);
		}
		if(PlayerProfileManager.Instance != null)
		{
        	PlayerProfileManager.Instance.OnUpdateMoney += HandleOnUpdateMoney;
		}
		if(InventoryManager.Instance != null)
		{
			InventoryManager.Instance.OnItemAdd += OnUpdateItem;
			InventoryManager.Instance.OnItemRemove += OnUpdateItem;
		}
    }   
	
	/// <summary>
	/// Any inventory add or remove re-runs UpdateAmount with the stored required amount, whichever
	/// item changed.
	/// </summary>
	private void OnUpdateItem(InventorySlot slot, int amount)
	{
		UpdateAmount(m_Amount);
	}

    private void HandleOnUpdateMoney()
    {
        UpdateAmount(m_Amount);
    }

    public override void Init(int itemId, int amount, bool showTooltip)
    {
        m_ShowTooltip = showTooltip;

		m_ItemId = itemId;

        int iconId = 0;
        string name = string.Empty;
        // Positive ids are items and use their own id as the icon. The named constants are
        // compared only when the id is zero or negative, and an id matching none of them leaves
        // icon 0 and an empty name.
        if (itemId > 0)
        {
            iconId = itemId;
            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemId);
            if (item != null)
            {
                // The object name pads kind, sort index and id. For example, kind 2, sort 15 and
                // id 1234 give "Item_002_015_001234".
                gameObject.name = string.Format("Item_{0:D3}_{1:D3}_{2:D6}", item.m_kindId, item.m_sortIndex, itemId);

                name = LocMan.GetStr(item.m_itemNameKey);
            }
        }
		else if(itemId == CLOCK)
		{
            iconId = 900001;
			name = LocMan.GetStr("time_label");
		}
		else if(itemId == GOLD)
		{
			iconId = 900003;
			name = LocMan.GetStr("money_real_label");
		}
		else if(itemId == SILVER)
		{
			iconId = 900004;
			name = LocMan.GetStr("money_game_label");
		}
		else if(itemId == EXPERIENCE)
		{
			iconId = 900005;
			name = LocMan.GetStr("experience_label");
		}
		else if(itemId == REPUTATION)
		{
			iconId = 900014;
			name = LocMan.GetStr("city_reputation");
		}
		else if(itemId == TRAIN_TRANSPORT)
		{
			iconId = 900016;
			name = LocMan.GetStr("train_transport_label");
		}
		else if(itemId == WATER_TRANSPORT)
		{
			iconId = 900017;
			name = LocMan.GetStr("water_transport_label");
		}
		else if (itemId == AIR_TRANSPORT)
		{
			iconId = 900018;
			name = LocMan.GetStr("air_transport_label");
		}
        else if (itemId == USER_RATING)
        {
            iconId = 900021;
            name = LocMan.GetStr("user_rating_label");
        }
        m_name = name;

        UpdateAmount(amount);

        if (m_resourceIcon != null)
        {
            m_resourceIcon.TextureId = iconId;
        }

        if (m_resourceNameLabel != null)
        {
            m_resourceNameLabel.text = name;
        }

        // Subscribe runs after the first UpdateAmount, so the label is painted before any event
        // can repaint it.
        Subscribe();
    }

    public override void UpdateAmount(int amount)
    {
        int needed = 0;

        Color amountLabelColor = m_NormalColor;
		string amountLabelText = string.Empty;

		// Stored so the money and inventory handlers can recompute the label later against the
		// same requirement.
		m_Amount = amount;

        if (m_ItemId == CLOCK)
        {
            amountLabelText = Drameren.Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_Amount));
            if (m_resourceLabel != null)
            {
                m_resourceLabel.color = m_NormalColor;
            	m_resourceLabel.text = amountLabelText;
            }
        }
		else
        {
			// Each branch below sets needed to the shortfall and amountStr to the amount held.
			// Holding 3 of a required 5 gives needed 2 and amountStr "3".
			string amountStr = string.Empty;
			//m_amount is needed amount
            if (m_ItemId == GOLD)
			{
				if (PlayerProfileManager.Instance.MoneyReal < m_Amount){
					needed = m_Amount - PlayerProfileManager.Instance.MoneyReal;
				}
				amountStr = PlayerProfileManager.Instance.MoneyReal.ToString();
			}
			else if (m_ItemId == SILVER)
			{
				if (PlayerProfileManager.Instance.MoneyGame < m_Amount){
					needed = m_Amount - PlayerProfileManager.Instance.MoneyGame;
				}
				amountStr = PlayerProfileManager.Instance.MoneyGame.ToString();
			}
            else if (m_ItemId == TRAIN_TRANSPORT)
            {
                int trucksInInventory = TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Train);
				if (trucksInInventory < m_Amount){
					needed = m_Amount - trucksInInventory;
				}
                amountStr = trucksInInventory.ToString();
            }
            else if (m_ItemId == WATER_TRANSPORT)
            {
                int shipsInInventory = TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Water);
				if (shipsInInventory < m_Amount){
					needed = m_Amount - shipsInInventory;
				}
                amountStr = shipsInInventory.ToString();
            }
            else if (m_ItemId == AIR_TRANSPORT)
			{
				int aviationInInventory = TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Air);
				if (aviationInInventory < m_Amount){
					needed = m_Amount - aviationInInventory;
				}
				amountStr = aviationInInventory.ToString();
			}
			else if (m_ItemId > 0)
			{
				// Stock in m_MineStorage counts as held. A positive id with no slot leaves needed
				// at 0, so the required amount shows in the normal colour.
				InventorySlot slot = InventoryManager.Instance.GetSlot(m_ItemId);
				if (slot != null)
				{
					int items = slot.Amount;
					if (m_MineStorage != null)
					{
						items += m_MineStorage.GetItemsAmount(m_ItemId);
					}
					if (items < m_Amount){
						needed = m_Amount - items;
					}
					amountStr = items.ToString();
				}
			}
			
			if (needed != 0 && m_EnableLack)
			{
				// Gold never takes the lack colour, even when the player is short.
				amountLabelColor = m_ItemId != GOLD ? m_LackColor : m_NormalColor;
				amountLabelText = m_Amount.ToString();
			}
			else
			{
				amountLabelColor = m_NormalColor;
				amountLabelText = m_Amount.ToString();		
			}

			if (m_resourceLabel != null)
			{
				// When enabled, a shortfall shows held over required, with the held part wrapped
				// in an NGUI colour tag; holding 3 of 5 shows a lack-coloured 3 followed by "/5".
				// It applies only when the required amount's text is under three characters, such
				// as any amount from 0 to 99, and never to gold.
				if (m_EnableLackWithPrice && needed != 0 && m_ItemId != GOLD && amountLabelText.Length < 3)
				{
					string msg = "[{0}]{1}[-]/{2}";
					m_resourceLabel.color = m_NormalColor;
					m_resourceLabel.text = string.Format(msg, Drameren.Tools.ColorToHex(m_LackColor), amountStr, amountLabelText);
				}
				else
				{
					m_resourceLabel.color = amountLabelColor;
					m_resourceLabel.text = amountLabelText;
				}
			}
        }	
    }

    /// <summary>
    /// These overloads do nothing here, so Init(int, int, bool) is the only one that sets this item
    /// up.
    /// </summary>
    public override void Init(string name, int iconId, int amount) {}

    public override void Init(ItemPrice itemPrice) {}

    public override void Init(string name, int iconId, string amountText) {}

    /// <summary>
    /// Removes the money and inventory handlers that Subscribe added.
    /// </summary>
    public override void OnDestroy()
    {
        if (PlayerProfileManager.Instance != null)
        {
            PlayerProfileManager.Instance.OnUpdateMoney -= HandleOnUpdateMoney;
        }
		if(InventoryManager.Instance != null)
		{
			InventoryManager.Instance.OnItemAdd -= OnUpdateItem;
			InventoryManager.Instance.OnItemRemove -= OnUpdateItem;
		}
    }
}
