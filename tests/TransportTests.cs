using System.Collections.Generic;
using System.Linq;
using Drameren;
using Xunit;

public class TransportTests
{
	internal static int Amount(int itemId) { return InventoryManager.Instance.GetSlot(itemId).Amount; }

	// The craft window open, the item's section chosen with its section button and the item widget's action button clicked, as the player does.
	internal static void ClickCraft(UICraftWindow.WindowSection section, int itemId)
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UICraftWindow", new UICraftWindow.ContextData(), true, false);
		var window = QuarterTests.Active<UICraftWindow>();
		Game.Run(0.2f);
		window.SectionSelector.SectionButtons.Single(b => b.SectionId == (int)section).gameObject.SendMessage("OnClick");
		Game.Run(0.2f);
		Assert.True(window.ItemSelector.Widgets.Single(w => ((BaseItem)w.Data).m_itemId == itemId).gameObject.activeInHierarchy);
		Assert.True(window.CallEvent(ComponentId.ShopBuy, UIEventId.OnClick, itemId));
		Game.Run(1.2f); // and the new transport window the game shows a second later
		WindowsManager.Instance.CloseAllWindows();
	}

	// A new engine in the depot, got as the game gives items (inventory -> depot).
	internal static TransportEngine NewEngine(int itemId)
	{
		TutorialTests.FinishTutorials();
		QuarterTests.Give(0, 0, new ItemPrice(itemId, 1));
		WindowsManager.Instance.CloseAllWindows();
		return TransportManager.Instance.Engines.Last(e => e.ItemData.m_itemId == itemId);
	}

	static int Engines(int itemId) { return TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == itemId); }

	[Fact]
	public void AnEngineGotAfterTheDepotWasRestoredAgainShowsOneNewTransportWindow()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		var profile = new Dictionary<string, object>();
		TransportManager.Instance.Store(profile);
		TransportManager.Instance.Restore(profile); // as a location left and entered again restores it
		int windows = 0;
		System.Action<UIBaseWindow> opened = w => windows += w is UINewTransportWindow ? 1 : 0;
		WindowsManager.Instance.OnWindowCreate += opened;
		QuarterTests.Give(0, 0, new ItemPrice(16, 1));
		Game.Run(1.5f);
		WindowsManager.Instance.OnWindowCreate -= opened;
		WindowsManager.Instance.CloseAllWindows();
		Assert.Equal(1, windows);
	}

	[Fact]
	public void BuyingAnEngineInTheCraftWindowTakesItsPricePutsItInTheDepotAndIsRefusedWithoutMoney()
	{
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(1500);
		int engines = Engines(16);

		ClickCraft(UICraftWindow.WindowSection.Train, 16);
		Assert.Equal(engines + 1, Engines(16));
		Assert.Equal(500, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(0, Amount(16));

		ClickCraft(UICraftWindow.WindowSection.Train, 16);
		Assert.Equal(engines + 1, Engines(16));
		Assert.Equal(500, PlayerProfileManager.Instance.MoneyGame);
	}

	[Fact]
	public void AWagonBoughtInTheTransportWindowsShopPanelJoinsTheTrainWithNoException()
	{
		MineLogic mine;
		ContractTests.TrainRoute(out mine);
		QuarterTests.Give(100, 0, new ItemPrice(16, 1), new ItemPrice(3001, 1));
		int wagons = TransportManager.Instance.Wagons.Count(w => w.ItemData.m_itemId == 202);
		var elsewhere = new object(); // the free wagons other tests left run other trains, so that the window sells one
		List<TransportWagon> parked = TransportManager.Instance.Wagons.Where(w => w.ItemData.m_itemId == 202 && !w.Occupied).ToList();
		parked.ForEach(w => w.Transport = elsewhere);
		UIMineWindow mineWindow = QuarterTests.Open<UIMineWindow>(mine);
		mineWindow.GetComponentsInChildren<UIContractPanelBig>().First(p => p.ContractPanelItemData.Contract.ItemData.m_itemId == 3136).m_TransportButton.SendMessage("OnClick");
		Game.Run(1);
		var window = QuarterTests.Active<UITransportWindow>();
		window.ItemPanels.First(p => p.InventoryItem.Item.m_itemId == 16).PanelView.DefaultButton.SendMessage("OnClick");
		Game.Run(0.5f);

		var log = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Error;
		System.Console.SetError(log); // the engine stand-in writes what a click throws there
		try
		{
			window.ShopPanels.First(p => p.gameObject.activeInHierarchy && p.ItemData.m_itemId == 202).BuyButton.SendMessage("OnClick");
			Game.Run(1); // the wagon's shield flies to its slot
		}
		finally
		{
			System.Console.SetError(console);
			parked.ForEach(w => w.Transport = null);
		}
		Assert.DoesNotContain("[Exception]", log.ToString());
		Assert.Equal(wagons + 1, TransportManager.Instance.Wagons.Count(w => w.ItemData.m_itemId == 202));
		Assert.Contains(window.GetContractData.m_WagonsIds, id => TransportManager.Instance.GetWagon(id).ItemData.m_itemId == 202);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheDepotsAssemblePanelOpensTheCraftWindowOnItsSection()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var depot = QuarterTests.Active<UIDepoWindow>();
		TutorialTests.FinishTutorials(); // the depot's tutorial, on its first opening
		depot.transform.Find("Sections/Hangar").gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		UIItemPanel assemble = depot.GetComponentsInChildren<UIItemPanel>().First(p => p.gameObject.activeInHierarchy && p.PanelType == UIItemPanel.UIItemPanelType.assemble);
		Assert.Equal(TransportInventorySection.Air, assemble.Section);
		assemble.GetComponent<UIItemPanelView>().m_MainButton.gameObject.SendMessage("OnClick");
		var craft = QuarterTests.Active<UICraftWindow>();
		Assert.Equal(UICraftWindow.WindowSection.Air, craft.CurrentSection);
		WindowsManager.Instance.CloseAllWindows();
	}

	// Location 2588, where engine 16 is exchanged for the winter engine 2618, is not in this branch's data: the way back is tested.
	[Fact]
	public void AWashedWinterEngineIsExchangedInTheDepotForASteamEngineAtItsExchangePrice()
	{
		TutorialTests.FinishTutorials();
		var washed = new TransportEngine(int.MinValue, null); // the game's code gives the Washed state only to a stored engine
		Assert.True(washed.Restore(new Dictionary<string, object> { { "item_id", 2618 }, { "state", (int)TransportEngineState.Washed } }));
		Assert.True(TransportManager.Instance.RegisterEngine(washed));
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(300);
		int engines = Engines(16);
		WindowsManager.Instance.CloseAllWindows();
		GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var depot = QuarterTests.Active<UIDepoWindow>();
		TutorialTests.FinishTutorials();
		depot.HiglightEngineById(washed.Id, false);
		Game.Run(1);
		UIItemPanelView panel = depot.GetComponentsInChildren<UIInventoryItem>().Single(p => p.InventoryItem == washed).PanelView;
		Assert.True(panel.m_SpecialButton.gameObject.activeInHierarchy);
		panel.m_SpecialButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var exchange = QuarterTests.Active<UIExchangeEngineWindow>();
		exchange.DefaultButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.DoesNotContain(washed, TransportManager.Instance.Engines);
		Assert.Equal(engines + 1, Engines(16));
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Theory]
	[InlineData(GameFeature.Modification, "Upgrades open at level 7.")]
	[InlineData(GameFeature.Dismantling, "Dismantling opens at level 7.")]
	public void TheEngineWindowsLocksNameTheirFeatureAndLevel(GameFeature feature, string message)
	{
		Game.Boot();
		Assert.Equal(message, new GameFeatureLockedError(feature, new RequireUserLevelError(null, 7)).GetMessage());
	}

	[Fact]
	public void ABrokenEngineLeavesServiceAndIsRepairedForItsPriceAfterItsRepairTime()
	{
		TransportEngine engine = NewEngine(16);
		engine.InflictDamage(60);
		engine.Break();
		Assert.True(engine.Broken);
		Assert.False(engine.Exploitable);
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(40);

		engine.StartRepairing();
		Assert.Equal(TransportEngineState.Broken, engine.State);
		Assert.Equal(40, PlayerProfileManager.Instance.MoneyGame);

		QuarterTests.Give(20);
		engine.StartRepairing();
		Assert.Equal(TransportEngineState.Repairing, engine.State);
		Assert.Equal(10, PlayerProfileManager.Instance.MoneyGame);
		Game.Run(55);
		Assert.Equal(TransportEngineState.Repairing, engine.State);
		Game.Run(6);
		Assert.Equal(TransportEngineState.Idle, engine.State);
		Assert.Equal(0, engine.CurrentDamage);
	}

	[Fact]
	public void ARepairIsFinishedAtOnceForGoldOnlyWhenThePlayerHasIt()
	{
		TransportEngine engine = NewEngine(17);
		engine.Break();
		engine.StartRepairing(true);
		QuarterTests.TakeAllMoney();

		engine.RapidFinishRepairing();
		Assert.Equal(TransportEngineState.Repairing, engine.State);

		QuarterTests.Give(0, 5);
		engine.RapidFinishRepairing();
		Assert.Equal(TransportEngineState.Idle, engine.State);
		Assert.Equal(3, PlayerProfileManager.Instance.MoneyReal);
	}

	[Fact]
	public void ATripWearsTheTrainOutUnlessItsAutohealIsOnAndARentedEngineGoesBack()
	{
		TransportEngine engine = NewEngine(16);
		TransportHealController heal = TransportManager.Instance.HealController;
		QuarterTests.Give(0, 0, new ItemPrice(201, 1));
		TransportWagon wagon = TransportManager.Instance.Wagons.Last(w => w.ItemData.m_itemId == 201);
		int damage = new Contract(new ContractData(PrefabData<ItemManager>.Instance.GetItem(4001) as ContractItem, 1002)).TransportDamage;
		Assert.True(damage > 0);
		var trip = new object();
		engine.Transport = wagon.Transport = trip;
		TransportUtility.FinishTrip(trip, engine, new List<TransportWagon> { wagon }, damage);
		Assert.Equal(damage, engine.CurrentDamage);
		Assert.Equal(damage, wagon.CurrentDamage);
		Assert.False(engine.Occupied);
		if (PlayerProfileManager.Instance.PlayerLevel < GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.NonBreakTransportPlayerLevel))
		{
			engine.Transport = trip;
			TransportUtility.FinishTrip(trip, engine, null, engine.MaxDamage);
			Assert.False(engine.Broken);
			engine.Heal(engine.CurrentDamage);
		}

		QuarterTests.TakeAllMoney();
		Assert.False(heal.InstallEngineAutoheal(engine));
		Assert.False(engine.AutohealInstalled);
		QuarterTests.Give(0, 5);
		Assert.True(heal.InstallEngineAutoheal(engine));
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		engine.Transport = wagon.Transport = trip;
		TransportUtility.FinishTrip(trip, engine, new List<TransportWagon> { wagon }, damage);
		Assert.Equal(0, engine.CurrentDamage);
		Assert.Equal(0, wagon.CurrentDamage);
		Assert.True(heal.SetAutohealEnabled(engine, false));
		engine.Transport = trip;
		TransportUtility.FinishTrip(trip, engine, null, damage);
		Assert.Equal(damage, engine.CurrentDamage);

		var rentItem = RentUtility.FindRentStock(PrefabData<ItemManager>.Instance.GetItem(4201) as ContractItem).TransportItem;
		TransportEngine rented = NewEngine(rentItem.m_itemId);
		rented.Transport = trip;
		TransportUtility.FinishTrip(trip, rented, null, 10);
		Assert.DoesNotContain(rented, TransportManager.Instance.Engines);
	}

	[Fact]
	public void AnEngineModificationIsInstalledForItsPriceAndRefusedWithoutItsParts()
	{
		TransportEngine engine = NewEngine(16);
		TransportModificationController mods = TransportManager.Instance.ModificationController;
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(300);
		QuarterTests.Give(0, 0, new ItemPrice(3001, 1));
		Tools.Withdraw(new Pay { m_Items = new[] { new ItemPrice(3001, Amount(3001)) } }, GameTransactionContextType.transport, 0);

		Assert.False(mods.UpgradeEngine(engine));
		Assert.Equal(0, engine.Modification.Level);
		Assert.Equal(300, PlayerProfileManager.Instance.MoneyGame);

		QuarterTests.Give(0, 0, new ItemPrice(3001, 1));
		Assert.True(mods.UpgradeEngine(engine));
		Assert.Equal(1, engine.Modification.Level);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(0, Amount(3001));
		Assert.Equal(3, engine.WagonCountLimit);
	}

	[Fact]
	public void AnEngineBeyondTheStationsSlotsStaysInReserveUntilASlotIsFreed()
	{
		QuarterTests.Ready();
		QuarterTests.Give(1000, 0, new ItemPrice(75, 20));
		BaseQuarterLogic station = CityScreenManager.Instance.FindQuarter(206);
		if (station.State == QuarterState.WaitForBuilding)
			station.CityScreenLogic.StartBuildingQuarter(206);
		station.Rapid();
		TransportExploitController slots = TransportManager.Instance.ExploitController;
		Assert.True(slots.GetSlotsCount(TransportType.Train) > 0);
		TransportEngine engine = null;
		for (int i = 0; i < 10 && (engine == null || engine.Exploitable); i++)
			engine = NewEngine(16);
		Assert.Equal(0, slots.GetFreeSlotsCount(TransportType.Train));
		Assert.False(engine.Exploitable);

		Assert.False(Tools.ChangeTransportEngineExploit(engine));
		Assert.False(engine.Exploitable);
		// engines leave service until the waiting one fits (another test may have left more in service than the slots)
		foreach (TransportEngine working in TransportManager.Instance.GetTrainTransport().Where(e => e.Exploitable && !e.Occupied).ToList())
		{
			Assert.True(Tools.ChangeTransportEngineExploit(working));
			Assert.False(working.Exploitable);
			if (slots.GetFreeSlotsCount(TransportType.Train) >= engine.SlotSize) break;
		}
		Assert.True(Tools.ChangeTransportEngineExploit(engine));
		Assert.True(engine.Exploitable);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void AnEnginesRepairWearModificationAndAutohealAreSavedAndRestored()
	{
		TransportEngine engine = NewEngine(16);
		engine.InflictDamage(20);
		engine.Modification.Level = 1;
		engine.AutohealInstalled = true;
		engine.Break();
		engine.StartRepairing(true);
		Game.Run(10);
		var data = new Dictionary<string, object>();
		engine.Store(data);

		var restored = new TransportEngine(int.MinValue, null);
		Assert.True(restored.Restore(MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(data)) as Dictionary<string, object>));
		Assert.Equal(engine.Id, restored.Id);
		Assert.Equal(TransportEngineState.Repairing, restored.State);
		Assert.InRange(restored.RemainingTime, 49f, 51f);
		Assert.Equal(20, restored.CurrentDamage);
		Assert.Equal(1, restored.Modification.Level);
		Assert.True(restored.AutohealInstalled);
		Assert.False(restored.AutohealEnabled);
	}
}
