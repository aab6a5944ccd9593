using System.Linq;
using Drameren;
using UnityEngine;
using Xunit;

public class QuarterTests
{
	// The game with no tutorial running (a tutorial stops the timers and the saving while it plays).
	internal static void Ready()
	{
		TutorialTests.FinishTutorials();
		Assert.True(LogicTimeManager.Instance.QuarterTimerEnabled && LogicTimeManager.Instance.ContractTimerEnabled);
	}

	// The window opened as the game's buttons open it, once WindowsManager shows it.
	internal static T Open<T>(object context = null) where T : UIBaseWindow
	{
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow(typeof(T).Name, context, true);
		return Active<T>();
	}

	// The window the game has just opened, once WindowsManager shows it.
	internal static T Active<T>() where T : UIBaseWindow
	{
		T window = null;
		for (int i = 0; i < 60 && (window = Object.FindObjectsOfType<T>().FirstOrDefault(w => WindowsManager.Instance.GetAllWindowsNames().Contains(w.name))) == null; i++) Game.Run(0.1f);
		return Assert.IsType<T>(window);
	}

	// A click on the window's button that closes it.
	internal static void ClickToClose(UIBaseWindow window, GameObject button)
	{
		button.SendMessage("OnClick");
		Game.Run(0.5f);
		Assert.DoesNotContain(window.GetType().Name, WindowsManager.Instance.GetAllWindowsNames());
	}

	static CityScreenLogic City(int cityItemId) { Ready(); return CityScreenManager.Instance.GetCity(cityItemId); }

	// The quarter back in its zone unbuilt, and the zone's other quarters too.
	internal static BaseQuarterLogic Fresh(int quarterId)
	{
		BaseQuarterLogic quarter = CityScreenManager.Instance.FindQuarter(quarterId);
		foreach (var q in quarter.CityScreenLogic.Quarters.Where(q => q.m_zoneBuildingId == quarter.m_zoneBuildingId && q.State != QuarterState.WaitForBuilding))
		{
			q.CityScreenLogic.DestroyQuarter(q);
		}
		return quarter;
	}

	internal static void Give(int silver, int gold = 0, params ItemPrice[] items)
	{
		Tools.Deposit(new Pay { m_GameMoney = silver, m_RealMoney = gold, m_Items = items }, GameTransactionContextType.quarter);
	}

	internal static void TakeAllMoney()
	{
		var p = PlayerProfileManager.Instance;
		Tools.Withdraw(new Pay { m_GameMoney = p.MoneyGame, m_RealMoney = p.MoneyReal }, GameTransactionContextType.quarter, 0);
	}

	[Fact]
	public void AQuarterIsBuiltInItsZoneForItsPriceOnItsTimerAndTakesTheZone()
	{
		City(1001);
		BaseQuarterLogic residential = Fresh(102);
		Pay price = residential.m_item.GetPrice();
		ItemPrice wood = price.m_Items.Single();
		Assert.True(price.m_GameMoney > 0);
		TakeAllMoney();
		Give(price.m_GameMoney - 1, 0, wood);
		int items = InventoryManager.Instance.GetSlot(wood.m_ItemId).Amount;
		var window = Open<UIBuildingWindow>(new UIBuildingWindow.ContextData { m_CityId = residential.CityScreenLogic.CityLogic.Id, m_BuildingZoneItemId = 1101 });
		Assert.Equal(new[] { 102, 103 }, window.ListItems.Select(i => i.Quarter.m_id).OrderBy(id => id));
		UIQarterListItem listItem = window.ListItems.Single(i => i.Quarter == residential);
		UIBaseButton build = listItem.BuildButton;
		UILabel[] amounts = listItem.transform.Find("Resources").GetComponentsInChildren<UILabel>().Where(l => l.name == "AmountLabel").ToArray();
		Assert.Equal(new[] { price.m_GameMoney.ToString(), wood.m_Amount.ToString() }, amounts.Select(l => l.text)); // the price, its silver lacking
		Assert.Equal(Color.red, amounts[0].color);

		build.SendMessage("OnClick"); // a silver short: the bank opens, nothing is built or taken
		Assert.Equal(QuarterState.WaitForBuilding, residential.State);
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UIBankWindow"));
		Assert.Equal(price.m_GameMoney - 1, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(items, InventoryManager.Instance.GetSlot(wood.m_ItemId).Amount);

		Give(1);
		Game.Run(0.5f);
		build.SendMessage("OnClick");
		WindowsManager.Instance.CloseAllWindows();
		Assert.Equal(QuarterState.Building, residential.State);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(items - wood.m_Amount, InventoryManager.Instance.GetSlot(wood.m_ItemId).Amount);
		Assert.Equal(BuildingZoneState.Builded, residential.CityScreenLogic.GetBuildingZoneByItemId(1101).State);
		Game.Run(30);
		Assert.Equal(QuarterState.Building, residential.State);
		Game.Run(31);
		Assert.Equal(QuarterState.Working, residential.State);

		var error = new OptionalOut<GameError>();
		Assert.False(CityScreenManager.Instance.BuildController.StartBuildingQuarter(103, error));
		Assert.Equal(GameErrorCode.InvalidState, error.Value.Code);
		Assert.Equal(QuarterState.WaitForBuilding, residential.CityScreenLogic.GetQuarter(103).State);
	}

	[Fact]
	public void AZoneAboveTheCityLevelRefusesItsQuarters()
	{
		CityScreenLogic city = City(1001);
		if (city.m_level > 0)
		{
			return; // the administration was upgraded: the zone is open
		}
		Fresh(104); // the zone as a stored profile at this level has it
		foreach (BuildingZoneLogic zone in city.BuildingZones) zone.UpdateState();
		var error = new OptionalOut<GameError>();
		Assert.False(city.StartBuildingQuarter(104, error));
		Assert.Equal(GameErrorCode.InvalidState, error.Value.Code);
		Assert.Equal(QuarterState.WaitForBuilding, city.GetQuarter(104).State);
	}

	[Fact]
	public void UpgradesWaitForTheAdministrationWhoseLevelOpensZonesAndWarehousesRaiseLimits()
	{
		CityScreenLogic city = City(1001);
		BaseQuarterLogic admin = city.AdministartionQuarter;
		BaseQuarterLogic trade = Fresh(103);
		trade.CityScreenLogic.StartBuildingQuarter(103);
		Game.Run(61);
		Assert.Equal(QuarterState.Working, trade.State);
		Assert.Equal(1, admin.m_item.m_itemLevel);
		Assert.False(Tools.CheckQuarterUpgradePossible(trade));
		Fresh(104); // the zone of the next level empty and closed, as a stored profile at this level has it
		foreach (BuildingZoneLogic zone in city.BuildingZones) zone.UpdateState();

		TakeAllMoney();
		Give(0, 0, new ItemPrice(75, 20));
		int wood = InventoryManager.Instance.GetSlot(75).Amount;
		Assert.False(Tools.CheckQuarterUpgradePossible(admin));
		Assert.Equal(wood, InventoryManager.Instance.GetSlot(75).Amount);

		Give(400);
		int levelUps = 0;
		city.OnUpdateCityLevel += (c, level) => levelUps++;
		Assert.True(Tools.CheckQuarterUpgradePossible(admin));
		admin.StartUpgrading();
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(wood - 20, InventoryManager.Instance.GetSlot(75).Amount);
		Assert.Equal(QuarterState.Upgrading, admin.State);
		Game.Run(121);
		Assert.Equal(2002, admin.m_item.m_itemId);
		Assert.Equal(1, city.m_level);
		Assert.Equal(1, levelUps);
		Assert.NotEqual(BuildingZoneState.LevelRequiered, city.GetBuildingZoneByItemId(1102).State);
		int newQuarterWindows = 0; // one for the zone that opened, none for those open before
		for (int i = 0; i < 10; i++, Game.Run(0.5f))
		{
			newQuarterWindows += WindowsManager.Instance.ActiveWindow is UINewQuarterWindow ? 1 : 0;
			WindowsManager.Instance.ActiveWindow?.Close();
		}
		Assert.Equal(1, newQuarterWindows);

		Give(400, 0, new ItemPrice(75, 20));
		Assert.True(Tools.CheckQuarterUpgradePossible(trade));
		trade.StartUpgrading();
		Game.Run(121);
		Assert.Equal(2022, trade.m_item.m_itemId);
		Assert.Null(trade.m_itemNextUpgrade);
		Assert.False(Tools.CheckQuarterUpgradePossible(trade));

		int bonus = InventoryManager.Instance.GetSlot(99).BonusAmountLimit;
		Fresh(105);
		Assert.True(city.StartBuildingQuarter(105));
		Game.Run(61);
		Assert.Equal(bonus + 100, InventoryManager.Instance.GetSlot(99).BonusAmountLimit);
	}

	[Fact]
	public void TheOfficeTradesAManagerForAnotherForItsContractsPrice()
	{
		City(1002);
		BaseQuarterLogic office = Fresh(204);
		office.CityScreenLogic.StartBuildingQuarter(204);
		office.Rapid();
		Give(0, 0, new ItemPrice(75, 10), new ItemPrice(601, 1));
		int wood = InventoryManager.Instance.GetSlot(75).Amount, managers = InventoryManager.Instance.GetSlot(601).Amount, others = InventoryManager.Instance.GetSlot(603).Amount;

		UIAcademyWindow window = Open<UIAcademyWindow>(office);
		Game.Run(0.2f);
		window.transform.Find("StartButton").gameObject.SendMessage("OnClick");
		Assert.Equal(wood - 10, InventoryManager.Instance.GetSlot(75).Amount);
		Assert.Equal(managers - 1, InventoryManager.Instance.GetSlot(601).Amount);
		Assert.Equal(others + 1, InventoryManager.Instance.GetSlot(603).Amount); // the only other manager that restores nothing
		Assert.False(window.Opened);
	}

	[Fact]
	public void BuildingUnderTheFreeMinutesIsFinishedAtOnceForNothing()
	{
		City(1002);
		BaseQuarterLogic residential = Fresh(202);
		Assert.True(residential.CityScreenLogic.StartBuildingQuarter(202));
		TakeAllMoney();
		Assert.True(residential.RapidPrice.IsEmpty());
		Assert.True(residential.Rapid());
		Assert.Equal(QuarterState.Working, residential.State);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal + PlayerProfileManager.Instance.MoneyGame);
	}

	[Fact]
	public void AQuarterPickedInTheCityScreensDemolitionModeIsDemolishedFromItsWindow()
	{
		City(1001);
		BaseQuarterLogic trade = Fresh(103);
		trade.CityScreenLogic.StartBuildingQuarter(103);
		Game.Run(61);
		Assert.True(trade.Destroyable);
		WindowsManager.Instance.CloseAllWindows();
		CityScreen screen = CityScreenManager.Instance.ShowCityScreen(1001);
		try
		{
			GUIManager.Instance.BottomHudPanel.RightPanel.m_BuildRoadButton.gameObject.SendMessage("OnClick");
			Assert.True(CityScreenManager.Instance.SelectionModeActive);
			screen.GetQuarterView(103).gameObject.SendMessage("OnClick");
			var window = Active<UIQuarterDestroyWindow>();
			Assert.Equal(LocMan.GetStrFormat("quarter_destroy_window_text", LocMan.GetStr(trade.m_item.m_itemNameKey)), window.transform.Find("TextLabel").GetComponent<UILabel>().text);
			Assert.Equal("Demolish", window.transform.Find("Caption/Label").GetComponent<UILabel>().text);
			ClickToClose(window, window.DefaultButton.gameObject);
			Assert.Equal(QuarterState.WaitForBuilding, CityScreenManager.Instance.FindQuarter(103).State);
		}
		finally
		{
			CityScreenManager.Instance.HideCityScreen();
		}
	}
}
