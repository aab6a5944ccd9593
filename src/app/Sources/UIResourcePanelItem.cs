/*
 * Shows one inventory resource as an icon, an amount and an optional fill bar, and raises its own
 * events carrying the item id when its resource or search button is clicked. Setting ItemId binds
 * the item to that item's inventory slot and repaints it. Slot add, remove and bonus events then
 * repaint the amount.
 */
using UnityEngine;
using System;

public class UIResourcePanelItem : MonoBehaviour
{
	[SerializeField]
	private UIBaseImage m_itemImage;
	[SerializeField]
	private UILabel m_itemAmount;
	[SerializeField]
	private UIBaseButton m_resourceButton;
	[SerializeField]
	private UIBaseButton m_searchButton;
	[SerializeField]
	private UISprite m_ProgressSprite;

	public event Action<int> OnResourceButtonClick;
	public event Action<int ,bool> OnResourceButtonTooltip;
	public event Action<int> OnSearchButtonClick;

    private int m_ItemId;
    private InventorySlot m_Slot;

	/// <summary>
	/// Can be set repeatedly. Handlers are removed before being added, so each button and slot
	/// holds at most one subscription, and the previous slot is released before the new one is
	/// bound.
	/// </summary>
	public int ItemId
	{
        get { return m_ItemId; }
		set 
        {
            m_ItemId = value;
            m_resourceButton.OnButtonClick -= HandleOnResourceButtonClick;
            m_resourceButton.OnTooltipShow -= HandleOnResourceButtonTooltip;
	    m_searchButton.OnButtonClick -= HandleOnSearchButtonClick;

            m_resourceButton.OnButtonClick += HandleOnResourceButtonClick;
            m_resourceButton.OnTooltipShow += HandleOnResourceButtonTooltip;
	    m_searchButton.OnButtonClick += HandleOnSearchButtonClick;

			if(InventoryManager.Instance != null)
			{
				if(m_Slot != null)
				{
					m_Slot.OnItemAdd -= OnUpdateItem;
					m_Slot.OnItemRemove -= OnUpdateItem;
					m_Slot.OnBonusChange -= OnUpdateItem;
				}
				InventorySlot slot = InventoryManager.Instance.GetSlot(m_ItemId);
				slot.OnItemAdd += OnUpdateItem;
				slot.OnItemRemove += OnUpdateItem;
				slot.OnBonusChange += OnUpdateItem;
				m_Slot = slot;

				// With a limit enabled the text reads amount over limit, for example "5 / 20";
				// without one it shows just the amount.
				if(slot.AmountLimitEnabled)
				{
					m_itemAmount.text = String.Format("{0} / {1}", slot.Amount, slot.AmountLimit);
				}
				else
				{
					m_itemAmount.text = slot.Amount.ToString();
				}
				m_itemImage.TextureId = m_ItemId;

				if(m_ProgressSprite != null)
				{
					// Fill is amount divided by limit, clamped to 0..1: 5 of 20 gives 0.25, and 30
					// of 20 gives 1.
					m_ProgressSprite.fillAmount = Mathf.Clamp01((float)slot.Amount / (float)slot.AmountLimit);
				}
			}
		}
	}

	private void HandleOnSearchButtonClick (UIBaseControl obj)
	{
		if(OnSearchButtonClick != null)
		{
			OnSearchButtonClick(m_ItemId);
		}
	}

	private void HandleOnResourceButtonClick (UIBaseControl obj)
	{	
		if(OnResourceButtonClick != null)
		{
            OnResourceButtonClick(m_ItemId);
		}
	}
    private void HandleOnResourceButtonTooltip(UIBaseControl arg1, bool show)
	{
        // Shows the item's localized name while the tooltip is shown and hides it otherwise; an
        // unknown item id shows nothing.
        if (show)
        {
			BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_ItemId);
			if(item == null)
				return;
            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(item.m_itemNameKey));
            }
        }
        else
        {
            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.HideTooltipWithText();
            }
        }
    }
	void OnDestroy()
	{
		if(InventoryManager.Instance != null)
		{
			// Releases the slot looked up by the current ItemId, which is the one bound by the
			// last set.
			InventorySlot slot = InventoryManager.Instance.GetSlot(ItemId);
			slot.OnItemAdd -= OnUpdateItem;
			slot.OnItemRemove -= OnUpdateItem;
			slot.OnBonusChange -= OnUpdateItem;
		}
	}

	void OnUpdateItem (InventorySlot slot, int amount)
	{
		// Ignores events from any slot other than the bound item's slot.
		if(ItemId == slot.ItemId)
		{
			if(slot.AmountLimitEnabled)
			{
				m_itemAmount.text = String.Format("{0} / {1}", slot.Amount, slot.AmountLimit);
			}
			else
			{
				m_itemAmount.text = slot.Amount.ToString();
			}

			if(m_ProgressSprite != null)
			{
				m_ProgressSprite.fillAmount = Mathf.Clamp01((float)slot.Amount / (float)slot.AmountLimit);
			}
		}
	}
}
