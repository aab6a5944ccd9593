/*
 * Shows the price, duration and speed gain of upgrading a route, and starts the upgrade on
 * request. When the window opens, the context's route supplies the price. Each non-zero currency
 * or item cost becomes one grid item, and the route also supplies the percentage and time texts.
 * The upgrade button runs a check that may call back into the same action, and the upgrade starts
 * and the window closes only after that check passes.
 */
using UnityEngine;
using System.Collections.Generic;
using Drameren;
using LorvoRiaUtils.Enumerations;


public class UIUpgradeRouteWindow : UIBaseWindow, ITestScriptEntity
{
	public class ContextData
	{
		public RouteLogic m_Route;
	}

	[SerializeField]
	private UILabel m_MessageLabel;

	[SerializeField]
	private UILabel m_TimeLabel;

	[SerializeField]
	private UIBaseButton m_UpgradeButton;

	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UIGridPlus m_ResourceItemGrid;

	private ContextData m_ContextData;

	private List<UIResourceItem> m_ResourceItems;

	public UIUpgradeRouteWindow()
	{
		m_ResourceItems = new List<UIResourceItem>();
	}

	protected override void OnOpened( object contextObject )
	{
		base.OnOpened( contextObject );

		// The context must be a ContextData; any other object leaves this null and the next line
		// throws.
		m_ContextData = contextObject as ContextData;

		Pay pay = m_ContextData.m_Route.GetStartUpgradingPrice();

		if ( pay.m_RealMoney > 0 )
		{
			CreateResourceItem( UIResourceItem.GOLD, pay.m_RealMoney );
		}

		if ( pay.m_GameMoney > 0 )
		{
			CreateResourceItem( UIResourceItem.SILVER, pay.m_GameMoney );
		}

		if ( pay.m_Items != null )
		{
			foreach ( ItemPrice itemPrice in pay.m_Items )
			{
				if ( itemPrice.m_Amount > 0 )
				{
					CreateResourceItem( itemPrice.m_ItemId, itemPrice.m_Amount );
				}
			}
		}

		m_ResourceItemGrid.sorted = true;
		m_ResourceItemGrid.Reposition();

		float speedMultiplierCurrent = GameManager.Instance.m_globalParameters.GetTrainSegmentParameters( 0 ).m_ContractTimeFactor;
		float speedMultiplierUpgraded = GameManager.Instance.m_globalParameters.GetTrainSegmentParameters( m_ContextData.m_Route.Level + 1 ).m_ContractTimeFactor;
		// Relative cut in contract time factor between index 0 and the next route level, rounded:
		// factors 1.0 and 0.8 give (1.0 - 0.8) / 1.0 * 100 = 20, shown as "20%".
		int percentage = Mathf.RoundToInt( ( speedMultiplierCurrent - speedMultiplierUpgraded ) / speedMultiplierCurrent * 100f );
		m_MessageLabel.text = LocMan.GetStrFormat( "route_upgrade_window_message", string.Format( "{0}%", percentage ) );
		m_TimeLabel.text = Tools.GetHHMMSStime( m_ContextData.m_Route.GetUpgradingDuration() );

		m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
		m_CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	private void OnUpgradeButtonClicked( UIBaseControl sender )
	{
		UpgradeAction();
	}

	private void OnCloseButtonClicked( UIBaseControl sender )
	{
		Close();
	}

	private void UpgradeAction()
	{
		// The lambda lets the check re-enter this method later; only a true result starts the
		// upgrade and closes the window.
		if ( m_ContextData.m_Route.CheckStartUpgrading( ()=> { UpgradeAction(); } ) )
		{
			m_ContextData.m_Route.StartUpgrading();
			Close();
		}
	}

	private UIResourceItem CreateResourceItem( int itemId, int amount )
	{
        var _prefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradeTransportResourceItem") as GameObject;
        GameObject itemObj = Instantiate( _prefab ) as GameObject;
		itemObj.transform.parent = m_ResourceItemGrid.transform;
		itemObj.transform.localScale = Vector3.one;
		itemObj.transform.localPosition = Vector3.zero;
		UIResourceItem item = itemObj.GetComponent<UIResourceItem>();

		item.EnableLack = true;
		item.EnableLackWithPrice = false;
		item.Init( itemId, amount );
		m_ResourceItems.Add( item );

		// Named from the count after adding and zero-padded, so the first item is "001" and name
		// order follows creation order for up to 999 items.
		itemObj.name = m_ResourceItems.Count.ToString( "D3" );

		return item;
	}

	public bool CallEvent ( ComponentId componentIdentifier,
						  UIEventId eventIdentifier,
						  int itemId = 0 )
	{
		// Test hook: only the upgrade button is driven, by sending it a message named by the
		// event's string value; any other component yields false.
		switch ( componentIdentifier )
		{
		case ComponentId.ButtonUpgrade:
			m_UpgradeButton.SendMessage( eventIdentifier.GetStringValue() );
			return true;
		}

		return false;
	}
}
