using System.Linq;
using Drameren;
using UnityEngine;
using Xunit;

public class ContractTests
{
	static BaseQuarterLogic Built(int quarterId)
	{
		QuarterTests.Ready();
		BaseQuarterLogic quarter = QuarterTests.Fresh(quarterId);
		quarter.CityScreenLogic.StartBuildingQuarter(quarterId);
		quarter.Rapid();
		return quarter;
	}

	static int Amount(int itemId) { return InventoryManager.Instance.GetSlot(itemId).Amount; }

	// The quarter's contract window opened as the city screen opens it, and the contract's start button clicked.
	static Contract StartQuarterContract(BaseQuarterLogic quarter, int contractItemId)
	{
		UIContractQuarterWindow window = QuarterTests.Open<UIContractQuarterWindow>(quarter);
		window.ContractPanel.m_contractPanelActive.First(a => a != null && a.Contract.ItemData.m_itemId == contractItemId).DefaultButton.SendMessage("OnClick");
		Game.Run(0.2f);
		WindowsManager.Instance.CloseAllWindows();
		return ContractManager.Instance.GetContract(quarter.m_id);
	}

	static AirContract AirContractFor(int cityItemId)
	{
		Built(108);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(746, 1) } }, GameTransactionContextType.contract);
		return ContractManager.Instance.GetOrCreateAirContracts(2, cityItemId, AirContractCategory.Crystal).OfType<AirContract>().First(c => c.State == ContractState.Idle);
	}

	static TransportEngine FreeAirEngine() { return TransportManager.Instance.GetAirTransport().First(e => !e.Occupied && !e.Broken); }

	[Fact]
	public void AQuarterContractTakesItsPriceRunsItsTimeAndPaysMoneyAndExperience()
	{
		BaseQuarterLogic trade = Built(203);
		QuarterTests.Give(0, 0, new ItemPrice(75, 10));
		int wood = Amount(75), silver = PlayerProfileManager.Instance.MoneyGame, exp = PlayerProfileManager.Instance.Experience;

		Contract contract = StartQuarterContract(trade, 4103);
		Assert.Equal(wood - 10, Amount(75));
		Assert.Same(contract, ContractManager.Instance.GetContract(203));
		Game.Run(30);
		Assert.Equal(ContractState.Executing, contract.State);
		Assert.False(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		Game.Run(31);
		Assert.Equal(ContractState.WaitingForClose, contract.State);

		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		Assert.Equal(ContractState.Closed, contract.State);
		Assert.Null(ContractManager.Instance.GetContract(203));
		Assert.Equal(silver + 80, PlayerProfileManager.Instance.MoneyGame);
		Assert.True(PlayerProfileManager.Instance.Experience > exp || PlayerProfileManager.Instance.PlayerLevel > 1);
	}

	[Fact]
	public void ARunningMapQuarterContractOffersItsRapidAndAFullWarehouseLeavesItsRewardToSell()
	{
		MapPlay.CloseWindows();
		MapQuarterLogic quarter = MapPlay.WorkingMapQuarter(22);
		QuarterTests.Give(0, 10, new ItemPrice(99, 10));
		MapPlay.Click(quarter.GetComponent<MapQuarterView>());
		MapPlay.Window<UIMapQuarterWindow>().ContractPanel.m_contractPanelActive.First(a => a != null && a.Contract.ItemData.m_itemId == 4302).DefaultButton.SendMessage("OnClick");
		Game.Run(0.2f);
		Contract contract = quarter.ActiveContract;
		Assert.Equal(ContractState.Executing, contract.State);
		MapPlay.Click(quarter.GetComponent<MapQuarterView>());
		Assert.NotNull(MapPlay.Window<UIRapidContractWindow>());
		MapPlay.CloseWindows();
		Game.Run(61);
		Assert.Equal(ContractState.WaitingForClose, contract.State);

		InventorySlot oil = InventoryManager.Instance.GetSlot(76);
		int before = oil.Amount;
		QuarterTests.Give(0, 0, new ItemPrice(76, oil.AmountLimit - oil.Amount));
		MapPlay.Click(MapPlay.Field<UIBaseButton>(QuarterTests.Open<UIContractsWindow>(), "m_GetAllButton"));
		if (WindowsManager.Instance.ActiveWindow is UIPurchaseConfirmWindow confirm)
		{
			confirm.transform.Find("m_ActionButton").gameObject.SendMessage("OnClick");
		}
		Assert.Equal(ContractState.WaitingForClose, contract.State);
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UISellContractExcessWindow"));
		WindowsManager.Instance.CloseAllWindows();
		Tools.Withdraw(new Pay { m_Items = new[] { new ItemPrice(76, oil.Amount - before) } }, GameTransactionContextType.contract, 0);
		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
	}

	[Fact]
	public void AnAirContractFliesItsEngineAndPaysItemsAndReputationToItsCity()
	{
		BaseQuarterLogic airport = Built(108);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(746, 1) } }, GameTransactionContextType.contract);
		// the airport's window as the city screen opens it; its start button opens the air transport window
		QuarterTests.Open<UIAirTransportQuarterWindow>(airport).DefaultButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var window = QuarterTests.Active<UIAirTransportWindow>();
		var engine = (TransportEngine)window.m_EngineSelectionWidget.SelectedItem;
		UIAirContractPanelItem panel = window.ContractPanels.First(p => p.Contract.State == ContractState.Idle && p.Contract.ItemData.m_itemId == 4201);
		var contract = (AirContract)panel.Contract; // the air contracts are the same in each airport: its city is the one it was made for
		CityScreenLogic city = CityScreenManager.Instance.GetCity(contract.ContractData.m_CityItemId);
		int reputation = city.m_reputation;
		panel.transform.Find("InfoButton").gameObject.SendMessage("OnClick"); // the contract's info, then back
		Game.Run(1);
		Assert.Same(contract.ItemData, QuarterTests.Active<UIContractInfoWindow>().WindowContext);
		WindowsManager.Instance.ActiveWindow.Close();
		Game.Run(1);
		Tools.Deposit(new Pay { m_Items = contract.StartItems }, GameTransactionContextType.contract);
		panel = window.ContractPanels.First(p => p.Contract == contract);
		panel.Refresh();

		panel.DefaultButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		int oil = Amount(76);
		Assert.Equal(ContractState.Executing, contract.State);
		Assert.True(engine.Occupied);
		Game.Run(301);
		Assert.Equal(ContractState.WaitingForClose, contract.State);

		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		Assert.Equal(oil + 10, Amount(76));
		Assert.Equal(System.Math.Min(reputation + Tools.GetReputationAmount(city.CityItemId, new[] { new ItemPrice(76, 10) }), city.m_maxReputationForCurrentLevel), city.m_reputation);
		Game.Run(1);
		Assert.False(engine.Occupied);
	}

	[Fact]
	public void AnAirContractWithoutItsStartItemsIsRefusedAndTakesNothing()
	{
		AirContract contract = AirContractFor(1001);
		foreach (ItemPrice price in contract.StartItems)
		{
			Tools.Withdraw(new Pay { m_Items = new[] { new ItemPrice(price.m_ItemId, Amount(price.m_ItemId)) } }, GameTransactionContextType.contract, 0);
		}
		TransportEngine engine = FreeAirEngine();
		var error = new OptionalOut<GameError>();

		Assert.Null(ContractExecuteUtility.ExecuteAirContract(contract, engine, error));
		Assert.NotNull(error.Value);
		Assert.Equal(ContractState.Idle, contract.State);
		Assert.False(engine.Occupied);
	}

	[Fact]
	public void AccelerationIsPaidInGoldAndRefusedWithoutIt()
	{
		AirContract contract = AirContractFor(1002);
		Tools.Deposit(new Pay { m_Items = contract.StartItems }, GameTransactionContextType.contract);
		Assert.NotNull(ContractExecuteUtility.ExecuteAirContract(contract, FreeAirEngine()));
		QuarterTests.TakeAllMoney();
		Assert.Equal(1, contract.GetRapidCompletePrice().m_RealMoney);

		Assert.False(contract.RapidCompleteExecution());
		Assert.Equal(ContractState.Executing, contract.State);
		QuarterTests.Give(0, 1);
		Assert.True(contract.RapidCompleteExecution());
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		Assert.NotEqual(ContractState.Executing, contract.State);
	}

	// City 1002's station, the wood mine 12 and the route 2 between them, built (at once: under the free minutes).
	internal static RouteLogic TrainRoute(out MineLogic mine)
	{
		QuarterTests.Ready();
		QuarterTests.Give(1000, 0, new ItemPrice(75, 20));
		BaseQuarterLogic station = CityScreenManager.Instance.FindQuarter(206);
		if (station.State == QuarterState.WaitForBuilding)
		{
			station.CityScreenLogic.StartBuildingQuarter(206);
		}
		station.Rapid();
		mine = MineManager.Instance.GetMine(12);
		mine.StartBuilding();
		mine.Rapid();
		RouteLogic route = RouteManager.Instance.GetRoute(2);
		route.StartBuilding();
		route.Rapid();
		Game.Run(2);
		return route;
	}

	[Fact]
	public void ATrainContractRunsFromTheMineToTheCityAndPaysItsResourceAndReputation()
	{
		MineLogic mine;
		RouteLogic route = TrainRoute(out mine);
		Assert.Equal(RouteState.Working, route.State);
		Assert.Null(ContractManager.Instance.GetContract(route.Id));
		var item = PrefabData<ItemManager>.Instance.GetItem(3136) as ContractItem;
		QuarterTests.Give(0, 0, new ItemPrice(16, 1), new ItemPrice(202, 1));
		CityScreenLogic city = CityScreenManager.Instance.GetCity(1002);
		int silver = PlayerProfileManager.Instance.MoneyGame, reputation = city.m_reputation;

		UIMineWindow window = QuarterTests.Open<UIMineWindow>(mine);
		UIContractPanelBig panel = window.GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.Contract.ItemData == item);
		panel.m_StartButton.SendMessage("OnClick");
		Contract contract = ContractManager.Instance.GetContract(route.Id);
		TransportEngine engine = TransportManager.Instance.GetEngine(contract.ContractData.m_EngineId);
		int wood = Amount(75);

		Assert.Equal(silver - contract.GetStartPrice().m_GameMoney, PlayerProfileManager.Instance.MoneyGame);
		Assert.True(engine.Occupied);
		Game.Run(30);
		Assert.Equal(ContractState.Executing, contract.State);
		Game.Run(31);
		Assert.Equal(ContractState.WaitingForClose, contract.State);
		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		var reward = contract.GetFixedReward().m_Items;
		Assert.Equal(wood + reward.First().m_Amount, Amount(75));
		Assert.Equal(System.Math.Min(reputation + Tools.GetReputationAmount(1002, reward), city.m_maxReputationForCurrentLevel), city.m_reputation);
		Game.Run(1);
		Assert.Null(TransportManager.Instance.GetTransport(route.Id));
		Assert.False(engine.Occupied);
	}

	[Fact]
	public void ATrainChosenInTheTransportWindowTakesTheMinesContractOnItsRoute()
	{
		MineLogic mine;
		RouteLogic route = TrainRoute(out mine);
		QuarterTests.Give(0, 0, new ItemPrice(16, 1), new ItemPrice(202, 1));
		UIMineWindow mineWindow = QuarterTests.Open<UIMineWindow>(mine);
		mineWindow.GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.Contract.ItemData.m_itemId == 3136).m_TransportButton.SendMessage("OnClick");
		Game.Run(1);
		var window = QuarterTests.Active<UITransportWindow>();
		foreach (int itemId in new[] { 16, 202 }) // the engine, then a wagon, as the window offers them
		{
			window.ItemPanels.First(p => p.InventoryItem.Item.m_itemId == itemId).PanelView.DefaultButton.SendMessage("OnClick");
			Game.Run(0.5f);
		}
		window.DefaultButton.SendMessage("OnClick");
		Game.Run(0.5f);

		Contract contract = ContractManager.Instance.GetContract(route.Id);
		Assert.Equal(ContractState.Executing, contract.State);
		Assert.True(route.Occupied);
		Assert.True(TransportManager.Instance.GetEngine(contract.ContractData.m_EngineId).Occupied);
		Game.Run(61);
		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheOtherCityChosenInTheMineWindowGivesTheTransportWindowTheContractsOfItsRoute()
	{
		QuarterTests.Ready();
		QuarterTests.Give(2000, 0, new ItemPrice(75, 20));
		foreach (int id in new[] { 106, 206 }) // both cities' stations
		{
			BaseQuarterLogic station = CityScreenManager.Instance.FindQuarter(id);
			if (station.State == QuarterState.WaitForBuilding)
				station.CityScreenLogic.StartBuildingQuarter(id);
			station.Rapid();
		}
		MineLogic mine = MineManager.Instance.GetMine(11);
		mine.StartBuilding();
		mine.Rapid();
		foreach (int id in new[] { 1, 3 }) // the mine's routes to city 1001 and to city 1002
		{
			RouteLogic route = RouteManager.Instance.GetRoute(id);
			route.StartBuilding();
			route.Rapid();
		}
		Game.Run(2);

		UIMineWindow mineWindow = QuarterTests.Open<UIMineWindow>(mine);
		UICityShield shield = MapPlay.Field<System.Collections.Generic.List<CityConnectionInfo>>(mineWindow, "m_CityInfoList").Select(c => c.m_CityShield).Single(s => !s.IsOn);
		MapPlay.Click(shield.m_LeftArrow.gameObject.activeSelf ? shield.m_LeftArrow : shield.m_RightArrow);
		mineWindow.GetComponentsInChildren<UIContractPanelBig>().First().m_TransportButton.SendMessage("OnClick");
		Game.Run(1);
		var window = QuarterTests.Active<UITransportWindow>();
		Assert.All(MapPlay.Field<System.Collections.Generic.List<Contract>>(window, "m_Contracts"), c => Assert.Equal((shield.Route.Id, ((CityLogic)shield.Destination).CityProfile.m_ItemId), (c.ContractData.m_RouteId, c.ContractData.m_CityItemId)));
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void AResidentialContractTakesATrainToTheOtherCity()
	{
		QuarterTests.Ready();
		QuarterTests.Give(3000, 0, new ItemPrice(75, 80), new ItemPrice(100, 5));
		CityScreenLogic city = CityScreenManager.Instance.GetCity(1001);
		var townHall = new System.Collections.Generic.Dictionary<string, object>(); // put back below, for the other tests
		city.AdministartionQuarter.Store(townHall);
		if (city.m_level == 0) // the station's zone opens with the town hall's next level
		{
			city.AdministartionQuarter.StartUpgrading();
			Game.Run(121);
		}
		foreach (int id in new[] { 106, 206, 102, 202 }) // both cities' stations and homes
		{
			BaseQuarterLogic quarter = CityScreenManager.Instance.FindQuarter(id);
			if (quarter.State == QuarterState.WaitForBuilding)
				QuarterTests.Fresh(id).CityScreenLogic.StartBuildingQuarter(id);
			quarter.Rapid();
		}
		RouteLogic route = RouteManager.Instance.GetRoute(7);
		route.StartBuilding();
		route.Rapid();
		QuarterTests.Give(0, 0, new ItemPrice(16, 1), new ItemPrice(201, 1)); // a train, now that the stations give it a slot
		Game.Run(2);
		Assert.Equal(RouteState.Working, route.State);
		BaseQuarterLogic homes = CityScreenManager.Instance.FindQuarter(102);

		// the homes' window as the city screen opens it, its start button, then the contract's start button
		UIResidentialWindow window = QuarterTests.Open<UIResidentialWindow>(homes);
		TutorialTests.FinishTutorials(); // the homes' first opening starts their tutorial
		window.CallEvent(ComponentId.ButtonExecuteContract, UIEventId.OnClick, 0);
		Game.Run(1);
		var homesWindow = QuarterTests.Active<UIResidentialWindowEx>();
		homesWindow.SelectRouteByType((int)TransportType.Train); // the train route's city shield
		Game.Run(0.5f);
		homesWindow.ContractContainer.ContractPanels.First(p => p.ContractPanelItemData.Contract.ItemData.m_itemId == 4101).m_StartButton.SendMessage("OnClick");
		Game.Run(1);

		Contract contract = ContractManager.Instance.GetContract(route.Id);
		Assert.Equal(ContractState.Executing, contract.State);
		Assert.True(route.Occupied);
		Game.Run(61);
		Assert.True(ContractRewardUtility.CollectContractReward(contract, Vector3.zero));
		WindowsManager.Instance.CloseAllWindows();
		city.AdministartionQuarter.Restore((System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(townHall))); // as stored
	}

	[Fact]
	public void TheStartsTimberTrainBringsAWoodContractsFullRewardAndAWagonTheEngineDoesNotCarryWellHalf()
	{
		QuarterTests.Ready();
		QuarterTests.Give(0, 0, new ItemPrice(16, 1), new ItemPrice(14, 1), new ItemPrice(202, 1)); // the start's timber train, and the steam engine
		TransportWagon timber = TransportManager.Instance.Wagons.First(w => w.ItemData.m_itemId == 202);
		var contract = new Contract(new ContractData(null, PrefabData<ItemManager>.Instance.GetItem(3136) as ContractItem, 1002, (MineLogic)null));

		contract.ApplyTransport(TransportManager.Instance.Engines.Last(e => e.ItemData.m_itemId == 16), new[] { timber });
		Assert.Equal(10, contract.GetFixedReward().m_Items.Single().m_Amount);
		contract.ApplyTransport(TransportManager.Instance.Engines.Last(e => e.ItemData.m_itemId == 14), new[] { timber });
		Assert.Equal(5, contract.GetFixedReward().m_Items.Single().m_Amount);
	}

	// The contracts window's "collect all" leaves a train contract whose wood the warehouse cannot hold; its excess window sells the rest.
	[Fact]
	public void AContractRewardTheWarehouseCannotHoldWaitsAfterCollectingAllAndItsExcessIsSold()
	{
		MineLogic mine;
		RouteLogic route = TrainRoute(out mine);
		QuarterTests.Give(0, 10, new ItemPrice(16, 1), new ItemPrice(202, 1));
		QuarterTests.Open<UIMineWindow>(mine).GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.Contract.ItemData.m_itemId == 3136).m_StartButton.SendMessage("OnClick");
		Contract contract = ContractManager.Instance.GetContract(route.Id);
		Game.Run(61);
		Assert.Equal(ContractState.WaitingForClose, contract.State);
		InventorySlot wood = InventoryManager.Instance.GetSlot(75);
		QuarterTests.Give(0, 0, new ItemPrice(75, wood.BonusAmountLimit + 1));
		int limit = wood.Item.m_InventoryAmountLimit, amount = wood.Amount;
		wood.Item.m_InventoryAmountLimit = amount - wood.BonusAmountLimit; // the warehouse full
		try
		{
			QuarterTests.Open<UIContractsWindow>().transform.Find("GetAllButton").gameObject.SendMessage("OnClick");
			Game.Run(0.5f);
			if (WindowsManager.Instance.ActiveWindow is UIPurchaseConfirmWindow confirm)
			{
				confirm.transform.Find("m_ActionButton").gameObject.SendMessage("OnClick");
			}
			var excess = QuarterTests.Active<UISellContractExcessWindow>();
			Assert.Equal(ContractState.WaitingForClose, contract.State);
			Assert.Equal(amount, wood.Amount);
			Assert.NotEmpty(excess.GetComponentsInChildren<UIResourceItem>());
			int silver = PlayerProfileManager.Instance.MoneyGame;
			excess.transform.Find("SellButton").gameObject.SendMessage("OnClick");
			Game.Run(0.5f);
			Assert.Equal(ContractState.Closed, contract.State);
			Assert.True(PlayerProfileManager.Instance.MoneyGame > silver);
			Assert.Equal(amount, wood.Amount);
		}
		finally
		{
			wood.Item.m_InventoryAmountLimit = limit;
			WindowsManager.Instance.CloseAllWindows();
		}
	}
}
