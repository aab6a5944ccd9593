// The map, its mines and routes, driven through the game's own objects: the map sprites' clicks, the windows' buttons, frames.
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using Xunit;

static class MapPlay
{
	// the state a stored profile would give a mine or a route
	public static MineLogic Mine(int id, MineState state, int level = 0, float timer = 0)
	{
		MineLogic mine = MineManager.Instance.GetMine(id);
		mine.Restore(new Dictionary<string, object> { { "state", (int)state }, { "upgrade_level", level }, { "remaining_time", timer } });
		return mine;
	}

	public static RouteLogic Route(int id, RouteState state, int level = 0)
	{
		RouteLogic route = RouteManager.Instance.GetRoute(id);
		route.Restore(new Dictionary<string, object> { { "state", (int)state }, { "level", level } });
		return route;
	}

	// the city's train station built, as the city screen leaves it
	public static void Station(RouteLogic route)
	{
		BaseQuarterLogic station = ((CityLogic)route.HeadNode).CityScreenLogic.GetQuartersByType(QuarterItem.QuarterType.TransportTrain)[0];
		station.Restore(new Dictionary<string, object> { { "quarterId", station.m_id }, { "state", (int)QuarterState.Working } });
	}

	// a mine that works on its built route
	public static MineLogic WorkingMine(int routeId, int level = 0)
	{
		RouteLogic route = Route(routeId, RouteState.Working);
		Station(route);
		return Mine(((MineLogic)route.TailNode).Id, MineState.Working, level);
	}

	// the zones a stored profile opened (the first one is open by default)
	public static GlobalMapZone Zone(int id, bool opened)
	{
		GlobalMapZoneManager.Instance.Restore(new Dictionary<string, object> { { "openedGlobalMapZones", new List<object> { opened ? id : 0 } } });
		return GlobalMapZoneManager.Instance.GetGlobalMapZone(id);
	}

	// leaves the map as a new game has it for the tests that follow
	public static void Reset()
	{
		if (MineManager.Instance == null) return;
		Zone(3802, false);
		foreach (RouteLogic route in RouteManager.Instance.Routes.Where(r => r.TransportType != TransportType.Air)) Route(route.Id, RouteState.WaitingForBuilding);
		foreach (MineLogic mine in MineManager.Instance.Mines) Mine(mine.Id, MineState.WaitingForBuilding);
		foreach (Bridge bridge in BridgeManager.Instance.Bridges) bridge.Restore(new Dictionary<string, object>());
		CloseWindows();
	}

	public static void Silver(int amount, int gold = 10)
	{
		PlayerProfileManager profile = PlayerProfileManager.Instance;
		profile.SpendMoney(profile.MoneyGame, profile.MoneyReal);
		Tools.Deposit(new Pay { m_GameMoney = amount, m_RealMoney = gold }, GameTransactionContextType.mine);
	}

	// a calm map: the start's tutorial (it stops the timers) over, no window, no route selection
	public static void CloseWindows()
	{
		TutorialTests.FinishTutorials();
		RouteManager.Instance.DeactivateSelectionMode();
		WindowsManager.Instance.CloseAllWindows();
		Game.Run(0.2f);
	}

	// a click as the game's input sends it, then the frames that open what it asked for
	public static void Click(Component target)
	{
		target.gameObject.SendMessage("OnClick");
		Game.Run(0.2f);
	}

	// the window as it opens (the windows' queue starts some seconds after the game)
	public static T Window<T>() where T : UIBaseWindow
	{
		for (int i = 0; i < 150; i++, Game.Run(Game.FrameTime))
		{
			T window = Object.FindObjectsOfType<T>().FirstOrDefault(w => WindowsManager.Instance.GetAllWindowsNames().Contains(w.name));
			if (window != null) return window;
		}
		return null;
	}

	// the map quarter built (or its building or upgrade finished) and working
	public static MapQuarterLogic WorkingMapQuarter(int id)
	{
		MapQuarterLogic quarter = MapQuartersManager.Instance.GetMapQuarter(id);
		Silver(2000);
		quarter.StartBuilding();
		for (int i = 0; i < 130 && quarter.State != MapQuarterState.Working; i++) Game.Run(1);
		return quarter;
	}

	public static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
	}
}

public class MapTests : System.IDisposable
{
	public void Dispose() { MapPlay.Reset(); }

	[Fact]
	public void TheMapIsBuiltFromTheLocationProfilesAndItsRoutesJoinMinesToCities()
	{
		GameManager game = Game.Manager;

		Assert.Equal(new[] { 11, 12, 13, 14 }, game.m_mineContainer.GetMinesLogic().Select(m => m.Id).OrderBy(i => i));
		Assert.Equal(new[] { 1, 2, 37, 38, 182 }, game.m_cityMapContainer.GetCities().Select(c => c.Profile.m_Id).OrderBy(i => i));
		Assert.Equal(8, RouteManager.Instance.Routes.Count());
		Assert.Single(game.m_BridgeContainer.Bridges);
		Assert.Single(game.m_MapBuildingContainer.Buildings);
		Assert.Equal(2, game.m_MapQuarterContainer.Buildings.Count);
		Assert.Equal(12288, game.m_MapCamera.HardRestrictionBounds.width);
		Assert.True(game.m_gameGrid.GetTile(4840).Forest.m_SecondForest.activeSelf);
		Assert.True(game.m_gameGrid.GetTile(4000).Forest.m_BaseForest.activeSelf);
		foreach (RouteLogic route in RouteManager.Instance.Routes.Where(r => r.Id <= 3 || r.Id == 6))
		{
			MineLogic mine = Assert.IsType<MineLogic>(route.TailNode);
			Assert.IsType<CityLogic>(route.HeadNode);
			Assert.Contains(route, mine.Routes);
		}
	}

	[Fact]
	public void AMapQuarterOfTwoContractsOpensTheirWindowWhoseUpgradeGivesItAThird()
	{
		MapPlay.CloseWindows();
		MapQuarterLogic quarter = MapPlay.WorkingMapQuarter(22);
		MapPlay.Click(quarter.GetComponent<MapQuarterView>());
		UIMapQuarterWindow window = MapPlay.Window<UIMapQuarterWindow>();
		Assert.Equal("UIMapQuarterWindowFewContracts", window.name);
		MapPlay.Click(MapPlay.Field<UIBaseButton>(window, "m_UpgradeButton"));
		MapPlay.Click(MapPlay.Field<UIBaseButton>(MapPlay.Window<UIMapQuarterUpgradeWindow>(), "m_upgradeButton"));
		Assert.Equal(MapQuarterState.Upgrading, quarter.State);
		Game.Run(121); // the upgrade's timer runs down (3512's delivery time: 120 s)
		Assert.Equal(3512, quarter.ItemData.m_itemId);
		GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID); // saved, and the game loaded again
		LocationTests.WaitForLocation(Location.DEFAULT_ITEM_ID);
		quarter = MapQuartersManager.Instance.GetMapQuarter(22);
		Assert.Equal(3512, quarter.ItemData.m_itemId);

		MapPlay.CloseWindows();
		MapPlay.Click(quarter.GetComponent<MapQuarterView>());
		Assert.Equal("UIMapQuarterWindow", MapPlay.Window<UIMapQuarterWindow>().name);
	}

	[Fact]
	public void AMapBuildingsContractOfADropRewardShowsTheDropWhoseWindowOpens()
	{
		MapPlay.CloseWindows();
		MapBuildingLogic building = MapBuildingsManager.Instance.Buildings.Single();
		building.Restore(new Dictionary<string, object> { { "state", (int)MapBuildingState.Working } });
		QuarterTests.Give(0, 0, new ItemPrice(75, 20));
		MapPlay.Click(building.GetComponent<MapBuildingView>());
		MapPlay.Click(MapPlay.Field<UIBaseButton>(MapPlay.Window<UIMapBuildingExchangeWindow>(), "m_StartButton"));
		Assert.Equal(ContractState.Executing, building.ActiveContract.State);

		MapPlay.CloseWindows();
		MapPlay.Click(building.GetComponent<MapBuildingView>());
		UIBaseButton drop = MapPlay.Field<UIBaseButton>(MapPlay.Window<UIMapBuildingRapidWindow>(), "m_DropItem");
		Assert.True(drop.gameObject.activeSelf);
		MapPlay.Click(drop);
		Assert.NotNull(MapPlay.Window<UIMapBuildingDropWindow>());
	}

	[Fact]
	public void AClosedZoneNextToAnOpenOneIsBoughtFromItsBalloonAndOpensItsMine()
	{
		MapPlay.CloseWindows();
		GlobalMapZone zone = MapPlay.Zone(3802, false);
		MineLogic mine = MineManager.Instance.GetMine(13);
		MapPlay.Silver(1000);
		Assert.False(mine.IsAvailable);

		MapPlay.Click(zone.m_baloon);
		UIOpenZoneWindowEx window = MapPlay.Window<UIOpenZoneWindowEx>();
		MapPlay.Click(window.GetComponentInChildren<UIZonePurchaseItem>().GetPurchaseButton());

		Assert.True(zone.Opened);
		Assert.Equal(1000 - zone.Item.m_priceGame, PlayerProfileManager.Instance.MoneyGame);
		Assert.True(mine.IsAvailable);
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UINewZoneWindow"));
	}
}

public class MineTests : System.IDisposable
{
	public void Dispose() { MapPlay.Reset(); }

	[Fact]
	public void AMineIsBuiltFromItsWindowAndThenWaitsForARoute()
	{
		MapPlay.CloseWindows();
		MapPlay.Route(2, RouteState.WaitingForBuilding);
		MineLogic mine = MapPlay.Mine(12, MineState.WaitingForBuilding);
		MapPlay.Silver(1000);

		MapPlay.Click(mine);
		UIMineBuildWindow window = MapPlay.Window<UIMineBuildWindow>();
		Assert.Same(mine, window.Mine);
		MapPlay.Click(window.DefaultButton);

		Assert.Equal(MineState.Building, mine.State);
		Assert.Equal(900, PlayerProfileManager.Instance.MoneyGame);
		Game.Run(mine.ItemData.m_deliveryTime + 1);
		Assert.Equal(MineState.WaitForBuildRoute, mine.State);
	}

	[Fact]
	public void WithoutMoneyTheMineIsNotBuiltAndTheBankIsOffered()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.Mine(12, MineState.WaitingForBuilding);
		MapPlay.Silver(99);

		MapPlay.Click(mine);
		MapPlay.Click(MapPlay.Window<UIMineBuildWindow>().DefaultButton);

		Assert.Equal(MineState.WaitingForBuilding, mine.State);
		Assert.Equal(99, PlayerProfileManager.Instance.MoneyGame);
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UIBankWindow"));
	}

	[Fact]
	public void AWorkingMineUpgradesFromItsWindowAlongItsItemChainAndNoFurther()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(2);
		MapPlay.Silver(1000);
		Tools.Deposit(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(1200, 1) } }, GameTransactionContextType.mine);
		int parts = InventoryManager.Instance.GetSlot(1200).Amount;

		MapPlay.Click(mine);
		MapPlay.Click(MapPlay.Window<UIMineWindow>().DefaultButton);
		MapPlay.Click(MapPlay.Window<UIMineUpgradeWindow>().DefaultButton);

		Assert.Equal(MineState.Upgrading, mine.State);
		Assert.Equal(600, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(parts - 1, InventoryManager.Instance.GetSlot(1200).Amount);
		Game.Run(mine.NextItemData.m_deliveryTime + 1);
		Assert.Equal(MineState.Working, mine.State);
		Assert.Equal(3972, mine.ItemData.m_itemId);
		Assert.Equal(200, mine.ResourceCapacity);
		mine.StartUpgrading();
		Assert.Equal(MineState.Working, mine.State);
		Assert.Equal(600, PlayerProfileManager.Instance.MoneyGame);
	}

	[Fact]
	public void ASecondMineOfAResourceWaitsForAnAdministratorThatTheInventoryGives()
	{
		MapPlay.CloseWindows();
		MapPlay.Zone(3802, true);
		MapPlay.WorkingMine(1);
		MineLogic mine = MapPlay.Mine(14, MineState.Building, 0, 1);
		Game.Run(2);
		Assert.Equal(MineState.WaitAdministrator, mine.State);
		Tools.Deposit(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(601, 1) } }, GameTransactionContextType.mine);
		int admins = InventoryManager.Instance.GetSlot(601).Amount;

		MapPlay.Click(mine);
		MapPlay.Click(MapPlay.Window<UIMineAdminWindow>().DefaultButton);

		Assert.Equal(MineState.WaitForBuildRoute, mine.State);
		Assert.Equal(admins - 1, InventoryManager.Instance.GetSlot(601).Amount);
	}

	[Theory]
	[InlineData(20f, MineState.WaitForBuildRoute)]
	[InlineData(600f, MineState.Building)]
	public void ABuildIsFinishedAtOnceFromTheRapidWindowFreeInItsLastMinutesElseNotWithoutGold(float timer, MineState after)
	{
		MapPlay.CloseWindows();
		MapPlay.Route(2, RouteState.WaitingForBuilding);
		MineLogic mine = MapPlay.Mine(12, MineState.Building, 0, timer);
		MapPlay.Silver(0, 0);

		MapPlay.Click(mine);
		MapPlay.Click(MapPlay.Window<UIRapidWindow>().DefaultButton);

		Assert.Equal(after, mine.State);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(after == MineState.Building, WindowsManager.Instance.IsWindowExistsOrEqueued("UIBankWindow"));
	}

	// A mine whose routes all carry contracts: its click offers to speed up either of them.
	[Fact]
	public void AMineWhoseRoutesAllCarryContractsOffersToSpeedUpEitherOfThem()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(1);
		MapPlay.Station(MapPlay.Route(3, RouteState.Working));
		MapPlay.Silver(1000);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(16, 2), new ItemPrice(201, 4) } }, GameTransactionContextType.mine);
		for (int i = 0; i < 2; i++)
		{
			QuarterTests.Open<UIMineWindow>(mine).GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.IsStartButtonEnabled).m_StartButton.SendMessage("OnClick");
		}
		// the window's left and right: the mine's routes in their order
		var contracts = mine.Routes.Where(r => r.TailNode == (IRouteNode)mine).Select(r => ContractManager.Instance.GetContract(r.Id)).ToList();
		Assert.Equal(2, contracts.Count(c => c != null));
		Contract left = contracts[0], right = contracts[1];
		WindowsManager.Instance.CloseAllWindows();

		MapPlay.Click(mine);
		UIRapidMultiContractWindow window = MapPlay.Window<UIRapidMultiContractWindow>();
		Assert.Equal(left.TitleLabel, window.m_LeftWindowCaptionLabel.text);
		Assert.Equal(right.TitleLabel, window.m_RightWindowCaptionLabel.text);
		Assert.Equal(LocMan.GetStr("speedup_button_simple"), window.m_RightButtonLabel.text);
		int gold = PlayerProfileManager.Instance.MoneyReal - right.RapidPrice.m_RealMoney;
		MapPlay.Click(window.m_RightRapidButton);
		Assert.Equal(gold, PlayerProfileManager.Instance.MoneyReal);
		Assert.NotEqual(ContractState.Executing, right.State);
		Assert.Equal(ContractState.Executing, left.State);
		Assert.DoesNotContain("UIRapidMultiContractWindow", WindowsManager.Instance.GetAllWindowsNames());
		Game.Run(61); // both delivered and collected, for the tests that click this mine next
		Assert.True(ContractRewardUtility.CollectContractReward(left, Vector3.zero) & ContractRewardUtility.CollectContractReward(right, Vector3.zero));
	}

	[Fact]
	public void ADepletedMineIsSoldForHalfItsPriceAndItsGroupOffersItAgain()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(2);
		MapPlay.Silver(0);

		mine.ConsumeResource(mine.ResourceCapacity);
		Assert.Equal(MineState.Decaying, mine.State);
		MapPlay.Click(mine);
		MapPlay.Click(MapPlay.Field<UIBaseButton>(MapPlay.Window<UIMineSellWindow>(), "m_SellButton"));

		Assert.Equal(mine.ItemData.m_priceGame / 2, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(MineState.WaitingForBuilding, mine.State);
		Assert.Equal(0, mine.ConsumedResource);
	}
}

public class RouteTests : System.IDisposable
{
	public void Dispose() { MapPlay.Reset(); }

	[Fact]
	public void ARouteIsBuiltFromTheMapSelectionAndSetsItsMineWorking()
	{
		MapPlay.CloseWindows();
		RouteLogic route = MapPlay.Route(1, RouteState.WaitingForBuilding);
		MapPlay.Station(route);
		MineLogic mine = MapPlay.Mine(11, MineState.WaitForBuildRoute);
		MapPlay.Silver(1000);

		MapPlay.Click(mine);
		Assert.True(RouteManager.Instance.SelectionModeActive);
		MapPlay.Click(RouteManager.Instance.FindRouteView(route.Id).SelectingPanel);
		UIRouteBuildWindow window = MapPlay.Window<UIRouteBuildWindow>();
		Assert.Same(route, window.Route);
		MapPlay.Click(window.DefaultButton);

		Assert.Equal(RouteState.Building, route.State);
		Assert.Equal(900, PlayerProfileManager.Instance.MoneyGame);
		Game.Run(route.GetBuildingDuration() + 1);
		Assert.Equal(RouteState.Working, route.State);
		Assert.Equal(MineState.Working, mine.State);
		Assert.Equal(route.GetPoint(0.5f).m_Position.x, GameManager.Instance.m_MapCamera.transform.position.x, 1);
	}

	[Fact]
	public void ARouteAcrossAnUnbuiltBridgeAsksForTheBridgeFirst()
	{
		MapPlay.CloseWindows();
		RouteLogic route = MapPlay.Route(3, RouteState.WaitingForBuilding);
		MapPlay.Station(route);
		MapPlay.Mine(11, MineState.WaitForBuildRoute);
		MapPlay.Silver(1000);
		Bridge bridge = Assert.Single(route.FindBridges());

		RouteManager.Instance.ProcessRouteSelection(route);
		MapPlay.Click(MapPlay.Window<UIRouteBuildWindow>().DefaultButton);
		Assert.NotNull(MapPlay.Window<UIBridgeRequireWindow>());
		Assert.Equal(RouteState.WaitingForBuilding, route.State);
		Assert.Equal(1000, PlayerProfileManager.Instance.MoneyGame);

		bridge.Restore(new Dictionary<string, object> { { "state", (int)BridgeState.Working } });
		MapPlay.Click(MapPlay.Window<UIRouteBuildWindow>().DefaultButton);
		Assert.Equal(RouteState.Building, route.State);
	}

	[Fact]
	public void AnUpgradingRouteAndItsMineKeepStateLevelAndTimerThroughTheStoredProfile()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(2, 1);
		RouteLogic route = MapPlay.Route(2, RouteState.Working, 1);
		MapPlay.Silver(1000);
		route.StartUpgrading();
		mine.ConsumeResource(30);
		Game.Run(10);
		var profile = new Dictionary<string, object>();
		RouteManager.Instance.Store(profile);
		MineManager.Instance.Store(profile);
		profile = (Dictionary<string, object>)MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(profile));

		MapPlay.Reset();
		RouteManager.Instance.Restore(profile);
		MineManager.Instance.Restore(profile);

		Assert.Equal(RouteState.Upgrading, route.State);
		Assert.Equal(1, route.Level);
		Assert.Equal(route.GetUpgradingDuration() - 10, route.RemainingTime, 1);
		Assert.Equal(MineState.Working, mine.State);
		Assert.Equal(1, mine.UpgradeLevel);
		Assert.Equal(30, mine.ConsumedResource);
	}

	[Fact]
	public void ARouteToAMineNotYetBuiltIsRefusedAndNothingIsTaken()
	{
		MapPlay.CloseWindows();
		RouteLogic route = MapPlay.Route(1, RouteState.WaitingForBuilding);
		MapPlay.Station(route);
		MapPlay.Mine(11, MineState.WaitingForBuilding);
		MapPlay.Silver(1000);

		RouteManager.Instance.ProcessRouteSelection(route);
		UIInfoWindow info = MapPlay.Window<UIInfoWindow>();

		Assert.NotNull(info);
		Assert.Equal(RouteState.WaitingForBuilding, route.State);
		Assert.Equal(1000, PlayerProfileManager.Instance.MoneyGame);
	}

	[Fact]
	public void AWorkingRouteIsUpgradedFromItsWindowWhileItsMineKeepsWorking()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(1);
		RouteLogic route = RouteManager.Instance.GetRoute(1);
		MapPlay.Silver(1000);

		RouteManager.Instance.ProcessRouteSelection(route);
		UIUpgradeRouteWindow window = MapPlay.Window<UIUpgradeRouteWindow>();
		Assert.Matches("contracts [0-9]+% faster", MapPlay.Field<UILabel>(window, "m_MessageLabel").text);
		MapPlay.Click(MapPlay.Field<UIBaseButton>(window, "m_UpgradeButton"));

		Assert.Equal(RouteState.Upgrading, route.State);
		Assert.Equal(700, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(MineState.Working, mine.State);
		Game.Run(route.GetUpgradingDuration() + 1);
		Assert.Equal(RouteState.Working, route.State);
		Assert.Equal(1, route.Level);
	}

	[Fact]
	public void ARouteTornDownDecaysItsMineWaitsAndTheMineClickOffersItAgain()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(2);
		RouteLogic route = MapPlay.Route(2, RouteState.Working, 2);

		RouteManager.Instance.ProcessRouteSelection(route);
		MapPlay.Click(MapPlay.Window<UIRouteDestroyWindow>().DefaultButton);
		Assert.Equal(route.GetMaxLevel() - 1, route.Level);
		route.Downgrade();
		route.Downgrade();

		Assert.Equal(RouteState.Decaying, route.State);
		Assert.Equal(MineState.WaitForBuildRoute, mine.State);
		MapPlay.Click(mine);
		Assert.Equal(RouteState.WaitingForBuilding, route.State);
		Assert.True(RouteManager.Instance.SelectionModeActive);
	}
}

public class MapEventTests : System.IDisposable
{
	public void Dispose() { MapPlay.Reset(); }

	// The player at the given level, as a stored profile at that level has it.
	static void Level(Dictionary<string, object> profile, int level)
	{
		var data = new Dictionary<string, object>((Dictionary<string, object>)profile["player_data"]) { ["player_level"] = level };
		PlayerProfileManager.Instance.Restore(new Dictionary<string, object> { { "player_data", data } });
	}

	// The manager's slots ticked past their longest time: each puts an event on the map if one may come.
	static MapEvent[] TimeUp()
	{
		MapEventsManager.Instance.Tick(GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.MapEventMaxTime) * 60 + 1);
		return Object.FindObjectsOfType<MapEvent>().Where(e => e.ItemData != null).ToArray();
	}

	[Fact]
	public void FromItsLevelARunningTrainContractGetsAMapEventWhoseHelpIsPaidAndRewarded()
	{
		MapPlay.CloseWindows();
		MineLogic mine = MapPlay.WorkingMine(1);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(16, 1), new ItemPrice(201, 2) } }, GameTransactionContextType.mine);
		MapPlay.Silver(100); // the contract's start price
		QuarterTests.Open<UIMineWindow>(mine).GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.IsStartButtonEnabled).m_StartButton.SendMessage("OnClick");
		WindowsManager.Instance.CloseAllWindows();
		Contract contract = RouteManager.Instance.GetRoute(1).ActiveContract;
		Assert.Equal(ContractState.InProgress, contract.State);
		PlayerProfileManager player = PlayerProfileManager.Instance;
		var profile = new Dictionary<string, object>();
		player.Store(profile);
		int level = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.NonBreakTransportPlayerLevel);
		Level(profile, level - 1);
		Assert.Empty(TimeUp());

		Level(profile, level);
		MapPlay.Silver(100);
		int things = InventoryManager.Instance.GetSlot(3001).Amount;
		MapEvent mapEvent = Assert.Single(TimeUp());
		Assert.Equal(3901, mapEvent.ItemData.m_itemId);
		MapPlay.Click(mapEvent);
		MapPlay.Click(MapPlay.Window<UIMapEventWindow>().m_StartButton);
		Assert.Equal(50, player.MoneyGame);
		MapPlay.Click(MapPlay.Window<UIMapEventResultWindow>().m_OKButton);
		Game.Run(10); // the reward's drops collected
		Assert.Equal(250, player.MoneyGame);
		Assert.Equal(things + 1, InventoryManager.Instance.GetSlot(3001).Amount);
		Assert.True(mapEvent == null);

		player.Restore(profile);
		Game.Run(61); // the contract delivered and collected, for the tests that use this route next
		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
	}
}
