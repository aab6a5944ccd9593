/*
 * Shows what repairing the item given as context costs and how long it takes, and starts the
 * repair on request. OnOpened stores the item and wires the buttons, then CreateResourceList
 * rebuilds the clock and price cells. It also grows a backing object when the cells spill past one
 * grid row. The build button starts the repair and closes the window only after the item's own
 * check succeeds.
 */
using System;
using UnityEngine;
using LorvoRiaUtils.Enumerations;
using Drameren;

public class UIRepairWindow : UIBaseWindow, ITestScriptEntity
{
	// close button
	[SerializeField]
	private UIBaseButton m_closeButton;
	// screen plane
	[SerializeField]
	private UIBaseButton m_screenPlane;
	
	[SerializeField]
	private UIAllignedGridPlus m_resourceList;
	
	[SerializeField]
	private UIBaseButton m_buildButton;
	
	[SerializeField]
	private GameObject m_Time;
	[SerializeField]
	private GameObject m_scaleObject;
	
	[SerializeField]
	private UIResizer[] m_resizers;
	
	public IRepairableItem RepairableItem 
	{
		get;
		private set;
	}
	
	protected override void OnOpened(object context)
	{
		RepairableItem = context as IRepairableItem;
		
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_screenPlane.OnButtonClick += OnCloseButtonClick;
		m_buildButton.OnButtonClick += OnBuildButtonClick;
		
		CreateResourceList();
	}
	
	/// <summary>
	/// The float duration is truncated to int, so 59.9 shows as 59.
	/// </summary>
	private void SetTime(float inTime)
	{

		Tools.DestroyAllChildren(m_Time.transform);
		UIResourceItem resItem = Tools.CreateResourceItem(m_Time, "ResourceItem");			
		resItem.Init(UIResourceItem.CLOCK,(int)inTime, true);
	}
	
	private void CreateResourceList()
	{
		Tools.DestroyAllChildren(m_resourceList.transform);
		
		Pay price = RepairableItem.RepairPrice;
		SetTime(RepairableItem.RepairDuration);
		float cnt = 0;
		// Each currency or item gets a cell only when its amount is positive, and cnt counts the
		// cells made.
		if (price.m_RealMoney > 0)
		{
			UIResourceItem resItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");			
			resItem.EnableLackWithPrice = false;
			resItem.Init(UIResourceItem.GOLD, price.m_RealMoney, true);
			cnt++;
		}
				
		if (price.m_GameMoney > 0)
		{
			UIResourceItem resItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
			resItem.EnableLackWithPrice = false;			
			resItem.Init(UIResourceItem.SILVER, price.m_GameMoney, true);
			cnt++;
		}
		
		// sprite for "Build" button
		var buildButtonSprite = m_buildButton.GetComponentInChildren<UISprite>();
		buildButtonSprite.spriteName = price.m_RealMoney > 0 ? "gold_button" : "blue_button";
		
		foreach (var itemPrice in price.m_Items)
		{
			if (itemPrice.m_Amount > 0)
			{
				UIResourceItem resItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
				resItem.EnableLackWithPrice = false;				
				resItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
				cnt++;
			}
		}
		
		// The loop counts rows beyond the first. With 5 cells and maxPerLine 2, cnt goes 3, 1, -1,
		// so more becomes twice cellHeight and the scale object grows by two rows. A maxPerLine of
		// 0 skips this step.
		if (cnt > m_resourceList.maxPerLine && m_resourceList.maxPerLine > 0)
		{
			float more = 0;
			cnt = cnt - m_resourceList.maxPerLine;
			while (cnt > 0)
			{
				cnt = cnt - m_resourceList.maxPerLine;
				more += m_resourceList.cellHeight;
			}
			m_scaleObject.transform.localScale = new Vector3 (m_scaleObject.transform.localScale.x, m_scaleObject.transform.localScale.y + more, m_scaleObject.transform.localScale.z);
			foreach(var res in m_resizers)
			{
				res.UpdateSize();
			}
		}
		m_resourceList.repositionNow = true;
	}
	
	private void CloseWindow()
	{
		Close();
	}
	
	private void OnCloseButtonClick(UIBaseControl obj)
	{
		CloseWindow();
	}
	
	private void OnBuildButtonClick(UIBaseControl obj)
	{
		// The callback re-enters this handler with the same sender, so whenever it is invoked the
		// check runs again before any repair starts.
		Action reaction = () => OnBuildButtonClick(obj);
		if (RepairableItem.CheckStartRepairing(reaction))
		{
			RepairableItem.StartRepairing();
			CloseWindow();
		}
	}
	
	public bool CallEvent (ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		// Only the repair button id is routed: the event's string value is sent as a Unity message
		// name to the build button.
		if (componentIdentifier == ComponentId.ButtonRepair)
		{
			m_buildButton.SendMessage(eventIdentifier.GetStringValue ());
			return true;
		}
		return false;
	}
}
