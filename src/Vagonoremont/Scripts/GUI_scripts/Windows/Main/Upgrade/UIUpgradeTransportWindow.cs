/*
 * Upgrade confirmation for an IUpgradableItem passed in ContextData: shows the current and
 * upgraded item side by side with image, name and level, lists the start price as resource icons
 * and the upgrade duration as hh:mm:ss. The upgrade button runs a check that receives a retry
 * callback, and starts the upgrade and closes once the check passes. The close button also cancels
 * the pending action queue.
 */
using Drameren;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIUpgradeTransportWindow : UIBaseWindow
{
	public class ContextData
	{
		public IUpgradableItem m_Item;
	}

	[SerializeField]
	private UIBaseImage m_ItemImage1;

	[SerializeField]
	private UIBaseImage m_ItemImage2;

	[SerializeField]
	private UILabel m_ItemNameLabel1;

	[SerializeField]
	private UILabel m_ItemNameLabel2;

	[SerializeField]
	private UIRating m_ItemRating1;

	[SerializeField]
	private UIRating m_ItemRating2;

	[SerializeField]
	private UILabel m_TimeLabel;

	[SerializeField]
	private UIBaseButton m_UpgradeButton;

	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UIGridPlus m_ResourceItemGrid;

	private ContextData m_ContextData;

	/// <summary>
	/// Icons in creation order; the count also names each new icon.
	/// </summary>
	private List<UIResourceItem> m_ResourceItems = new List<UIResourceItem>();

	protected override void OnOpened(object contextObject)
	{
		base.OnOpened(contextObject);
		m_ContextData = (contextObject as ContextData);
		m_ItemImage1.TextureId = m_ContextData.m_Item.Item.m_itemId;
		m_ItemImage2.TextureId = m_ContextData.m_Item.UpgradeItem.m_itemId;
		m_ItemNameLabel1.text = LocMan.GetStr(m_ContextData.m_Item.Item.m_itemNameKey);
		m_ItemNameLabel2.text = LocMan.GetStr(m_ContextData.m_Item.UpgradeItem.m_itemNameKey);
		m_ItemRating1.SetRating(m_ContextData.m_Item.Item.m_itemLevel);
		m_ItemRating2.SetRating(m_ContextData.m_Item.UpgradeItem.m_itemLevel);
		Pay startUpgradingPrice = m_ContextData.m_Item.StartUpgradingPrice;
		// Only positive amounts get an icon, in the order gold, silver, then item entries in list
		// order.
		if (startUpgradingPrice.m_RealMoney > 0)
		{
			CreateResourceItem(UIResourceItem.GOLD, startUpgradingPrice.m_RealMoney);
		}
		if (startUpgradingPrice.m_GameMoney > 0)
		{
			CreateResourceItem(UIResourceItem.SILVER, startUpgradingPrice.m_GameMoney);
		}
		if (startUpgradingPrice.m_Items != null)
		{
			foreach (ItemPrice item in startUpgradingPrice.m_Items)
			{
				if (item.m_Amount > 0)
				{
					CreateResourceItem(item.m_ItemId, item.m_Amount);
				}
			}
		}
		m_ResourceItemGrid.sorted = true;
		m_ResourceItemGrid.Reposition();
		m_TimeLabel.text = Tools.GetHHMMSStime(m_ContextData.m_Item.UpgradingDuration);
		m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
		m_CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	private void OnUpgradeButtonClicked(UIBaseControl sender)
	{
		UpgradeAction();
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		ActionQueue.CancelActionQueue();
		Close();
	}

	/// <summary>
	/// Passes itself as the pending action, so the check can hold a callback that repeats the whole
	/// attempt; on success the upgrade starts and the window closes.
	/// </summary>
	private void UpgradeAction()
	{
		Action pendingAction = delegate
		{
			UpgradeAction();
		};
		if (m_ContextData.m_Item.CheckStartUpgrading(pendingAction))
		{
			m_ContextData.m_Item.StartUpgrading();
			Close();
		}
	}

	private UIResourceItem CreateResourceItem(int itemId, int amount)
	{
		GameObject original = Resources.Load("prefabs/GUI/Windows/GridItems/UpgradeTransportResourceItem") as GameObject;
		GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
		gameObject.transform.parent = m_ResourceItemGrid.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		UIResourceItem component = gameObject.GetComponent<UIResourceItem>();
		component.Init(itemId, amount);
		m_ResourceItems.Add(component);
		// Names are the running count padded to three digits, so the ninth icon is "009" and the
		// tenth "010", keeping name order equal to creation order up to 999 icons.
		gameObject.name = m_ResourceItems.Count.ToString("D3");
		return component;
	}

	/// <summary>
	/// Guide step: if this window's item id is not among IDs the action queue is cancelled;
	/// otherwise the upgrade button's guide is shown when it has one.
	/// </summary>
	public void ShowUpgradeGuidePointer(int[] IDs)
	{
		if (!IDs.Contains(m_ContextData.m_Item.ID))
		{
			ActionQueue.CancelActionQueue();
			return;
		}
		BaseGuide component = m_UpgradeButton.GetComponent<BaseGuide>();
		if (component != null)
		{
			component.ShowGuide();
		}
	}
}
