/*
 * Warns that a contract's remaining reward will not fit in storage, and offers either to sell the
 * excess or to be guided to more storage. The panel is filled from the first rewarded item with a
 * positive amount, comparing stock plus pending drops plus reward against the slot limit. Selling
 * passes the contract to the contract manager. Building closes every window and schedules one
 * guide step chosen across the available cities. Button handlers are added on opening and removed
 * on closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;
using Drameren;

using LorvoRiaUtils.Enumerations;

using LorvoRiaUtils;

public class UIWarehouseFullWindow : UIBaseWindow, ITestScriptEntity
{
	public sealed class Context
	{
		public Contract m_Contract;
	}

	[SerializeField]
	private UIBaseButton m_closeButton;

	[SerializeField]
	private UIBaseButton m_BuildButton;

	[SerializeField]
	private UIBaseButton m_SellButton;

	[SerializeField]
	private UILabel m_SellButtonLabel;

	[SerializeField]
	private GameObject m_Content;

	public UIUpgradePanelBigResourceItem m_resourceItemPanel;

	private Pay m_SellReward;

	private Contract m_Contract;

	private Drop m_ReputationDrop;

	protected override void OnOpened( object contextObj )
	{
		base.OnOpened( contextObj );

		Context windowContext = contextObj as Context;
		// Throws if the context is not a Context, since windowContext is then null.
		m_Contract = windowContext.m_Contract;
		Refresh();

		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_BuildButton.OnButtonClick += OnBuildButtonClicked;
		m_SellButton.OnButtonClick += OnSellButtonClicked;
	}

	protected override void OnClosed()
	{
		base.OnClosed();

		// Removes the same three handlers added in OnOpened, so reopening the window does not
		// stack them.
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_BuildButton.OnButtonClick -= OnBuildButtonClicked;
		m_SellButton.OnButtonClick -= OnSellButtonClicked;
	}

	private void Refresh()
	{
		// Any exception is logged and hides the content instead of showing partial data. One case
		// is a reward with no item of positive amount: FirstOrDefault yields null and the next
		// access throws.
		try {
			Pay reward = m_Contract.GetRemainingAssuredReward();
			ItemPrice itemPrice = reward.m_Items.FirstOrDefault( arg => arg.m_Amount > 0 );

			BaseItem resource = ItemManager.Instance.GetItem( itemPrice.m_ItemId );

			InventorySlot  slot = InventoryManager.Instance.GetSlot( itemPrice.m_ItemId );
			int            resourceLimit = slot.AmountLimit;
			int            currentResourceAmount = slot.Amount;

			int extraResourceInDrops = 0;
			foreach ( Drop drop in DropManager.Instance.DropRegistry ) {
				ItemDrop itemDrop = drop as ItemDrop;
				if ( itemDrop != null && itemDrop.ItemId == itemPrice.m_ItemId ) {
					extraResourceInDrops += itemDrop.Amount;
                }
             }

			// What would be held once everything arrives: 80 in the slot, 15 in uncollected drops
			// and a reward of 30 give 125, shown in red against the limit.
			int resourceOverAssured = currentResourceAmount + extraResourceInDrops + itemPrice.m_Amount;

			// Only a ResourceItem has a sell price; any other item makes the sell label show zero.
			int sellPrice = resource is ResourceItem ?( resource as ResourceItem ).m_SellPriceMoneyGame : 0;

			m_Content.SetActive( true );
			m_SellButtonLabel.text = LocMan.GetStrFormat("sell_item_button_label", Tools.NumberToShortSymbolString(itemPrice.m_Amount * sellPrice, 4));

			m_resourceItemPanel.ResourceIcon.TextureId = resource.m_itemId;
			m_resourceItemPanel.ResourceNameLabel.text = LocMan.GetStr( resource.m_itemNameKey );
			m_resourceItemPanel.ResourceLabel.text = string.Format( "[ff0000]{0}[-] / {1}",
                                                                    Tools.NumberToShortSymbolString(resourceOverAssured, 4),
                                                                    Tools.NumberToShortSymbolString(resourceLimit, 4));
		}
		catch ( Exception e ) {
			Debug.LogException( e );
			m_Content.SetActive( false );
		}
	}

	private void OnBuildButtonClicked( UIBaseControl sender )
	{
		Close();
		WindowsManager.Instance.CloseAllWindows();
		GuideToWarehouse();
	}

	private void OnSellButtonClicked( UIBaseControl obj )
	{
		if ( m_Contract != null ) {
			// The button's position is mapped from this window's camera to the top-layer camera,
			// where the sell animation starts.
			Vector3 dropScreenPosition = Tools.ConvertFromOneCameraToAnother( WindowCamera,
																		      GUIManager.Instance.m_TopLayerCamera,
																		      m_SellButton.transform.position );

			ContractManager.Instance.SellContractExcess( m_Contract, dropScreenPosition, ContractManager.SellContractExcessDropMode.FlyAnimation );
		}

		Close();
	}

	private void OnCloseButtonClick( UIBaseControl obj )
	{
		Close();
	}

	private void GuideToWarehouse()
	{
		// Schedules at most one guide action. The first available city that has a warehouse
		// waiting to be built on a vacant zone, and no storage outside WaitForBuilding, gets a
		// build step at once. Otherwise the lowest-level upgradable storage across all cities is
		// upgraded. Failing that, administrations are tried from the lowest level for a warehouse
		// whose zone is in LevelRequiered.
		List<BaseQuarterLogic> Storages = new List<BaseQuarterLogic>();
		List<BaseQuarterLogic> Administrations = new List<BaseQuarterLogic>();
		var cities = GameManager.Instance.m_cityMapContainer.GetCities().Where(arg => arg.IsAvailable);
        foreach ( CityLogic city in cities)
		{
			var vacantZones = (from z in city.CityScreenLogic.BuildingZones
			                   where z.State == BuildingZoneState.WaitForBuild
			                   select z);

			var AvailableWarehouse = (from q in city.CityScreenLogic.Quarters
				where q.State == QuarterState.WaitForBuild && q is WarehouseQuarterLogic && vacantZones.Any(z => z.m_itemId == q.m_zoneBuildingId)
				select q).FirstOrDefault();

			// Non-null when the city has any storage quarter whose state is not WaitForBuilding.
			var HaveUpgradedWarehouse = (city.CityScreenLogic.GetQuarters( QuarterItem.QuarterType.Storage ).
			                             FirstOrDefault( x => (x.State != QuarterState.WaitForBuilding) ));

			if (( AvailableWarehouse != null ) && (HaveUpgradedWarehouse == null))
			{
				DelayedActionController.Instance.SetDelayedAction( () => Guide.BuildQuarter( AvailableWarehouse ) );
				return;
			}

			Storages.AddRange( city.CityScreenLogic.GetQuarters( QuarterItem.QuarterType.Storage ).
			                   Where( x => x.HasUpgrade && (x.State != QuarterState.WaitForBuilding) ) );

			Administrations.AddRange( city.CityScreenLogic.GetQuarters( QuarterItem.QuarterType.Administartion ).
			                          Where( x => x.HasUpgrade ) );
		}

		if ( Storages.Count > 0 )
		{
			Storages = Storages.OrderBy( x => x.m_item.m_itemLevel ).ToList();
			DelayedActionController.Instance.SetDelayedAction( ()=> Guide.UpgradeQuarter( Storages[0] ) );
		}
		else if ( Administrations.Count > 0 )
		{
			Administrations = Administrations.OrderBy( x => x.m_item.m_itemLevel ).ToList();
			BaseQuarterLogic AvailableWarehouse = null;
			// Stops at the first administration whose city screen yields such a warehouse.
			for ( int i = 0; AvailableWarehouse == null && i < Administrations.Count; i++ )
			{
				var vacantZones = (from z in Administrations[i].CityScreenLogic.BuildingZones
				                   where z.State == BuildingZoneState.LevelRequiered
				                   select z);

				AvailableWarehouse = (from q in Administrations[i].CityScreenLogic.Quarters
				                     where q.State == QuarterState.WaitForBuild && q is WarehouseQuarterLogic && vacantZones.Any(z => z.m_itemId == q.m_zoneBuildingId)
				                     select q).FirstOrDefault();
			}

			if ( AvailableWarehouse != null )
			{
				DelayedActionController.Instance.SetDelayedAction( () => Guide.BuildQuarter( AvailableWarehouse ) );
			}
		}
	}

	public bool CallEvent( ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0 )
	{
		// Test hook: only the sell button is driven; other components yield false.
		switch ( componentIdentifier ) {
		case ComponentId.ButtonSell:
			m_SellButton.SendMessage( eventIdentifier.GetStringValue() );
			return true;
		}

		return false;
	}
}
