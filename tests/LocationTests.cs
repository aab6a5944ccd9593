using System.Collections.Generic;
using System.Linq;
using Drameren;
using Xunit;

public class LocationTests
{
	const int Isles = 2608, Oil = 76, Glory = 2597;

	// Frames at real time (the preloader waits on its requests) until the game has loaded the location and started.
	internal static void WaitForLocation(int locationItemId)
	{
		GameManager before = GameManager.Instance, subscribed = null;
		bool started = false;
		for (int frame = 0; frame < 30 * 60 && !(started && GameManager.LocationItemId == locationItemId); frame++)
		{
			UnityEngine.Engine.RunFrame(Game.FrameTime);
			System.Threading.Thread.Sleep(5);
			if (GameManager.Instance != before && GameManager.Instance != null && GameManager.Instance != subscribed)
			{
				subscribed = GameManager.Instance;
				subscribed.Started += () => started = true;
			}
		}
		Assert.Equal(locationItemId, GameManager.LocationItemId);
		Assert.True(GameManager.Instance.IsInitialized);
		QuarterTests.Ready();
	}

	[Fact]
	public void ALocationIsStartedWonByItsConditionAndItsRewardPaidBackHome()
	{
		QuarterTests.Ready();
		Location isles = LocationManager.Instance.Locations.Single(l => l.Item.m_itemId == Isles);
		Assert.Equal(LocationState.Idle, isles.State);
		Assert.True(LocationManager.Instance.CheckStartLocation(isles));
		QuarterTests.Give(100);
		int silver = PlayerProfileManager.Instance.MoneyGame, glory = InventoryManager.Instance.GetSlot(Glory).Amount;

		QuarterTests.Open<UILocationsWindow>().GetComponentsInChildren<UILocationItem>().Single(i => i.Location == isles).m_StartButton.SendMessage("OnClick");
		Assert.Equal(silver - 100, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(LocationState.Working, isles.State);
		try
		{
			WonInTheIsles();
		}
		finally
		{
			if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
			{
				GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
				WaitForLocation(Location.DEFAULT_ITEM_ID);
			}
		}
		Assert.NotEmpty(MineManager.Instance.Mines);
		Assert.Equal(1, LocationManager.Instance.FindLocation(Isles).TotalVictoryCount);
		Assert.True(PlayerProfileManager.Instance.MoneyGame >= silver - 100 + 300);
		Assert.Equal(glory + 5, InventoryManager.Instance.GetSlot(Glory).Amount);
		Assert.False(WindowsManager.Instance.ActiveWindow is UILocationVictoryWindow);
	}

	// In the isles: the oil got there counts towards the victory; its window's button takes the player home.
	static void WonInTheIsles()
	{
		WaitForLocation(Isles);
		Location isles = LocationManager.Instance.FindLocation(Isles);
		Assert.Equal(LocationState.Working, isles.State);
		Assert.Empty(MineManager.Instance.Mines);
		Assert.Equal(20, InventoryManager.Instance.GetSlot(75).Amount); // the isles' start items
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(Oil, 4) } }, GameTransactionContextType.location);
		Game.Run(2);
		Assert.Equal(4, isles.VictoryCondition.PlayerValue);
		Assert.Equal(LocationState.Working, isles.State);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(Oil, 10) } }, GameTransactionContextType.location);
		Game.Run(2);
		Assert.Equal(LocationState.Idle, isles.State);
		Assert.Equal(1, isles.TotalVictoryCount);
		Game.Run(1);
		UIBaseWindow victory = WindowsManager.Instance.ActiveWindow;
		Assert.IsType<UILocationVictoryWindow>(victory);
		Assert.Equal("You won!", Label(victory, "MessageLabel"));
		Assert.Equal("OK", Label(victory, "AcceptButton/Label"));
		Assert.Equal(3, victory.transform.Find("Rewards/Grid").childCount); // the silver, the experience and the glory
		victory.transform.Find("AcceptButton").gameObject.SendMessage("OnClick");
		WaitForLocation(Location.DEFAULT_ITEM_ID);
	}

	// Plays in an event location started as its window's Start starts it, then wins it with the given items and takes
	// its victory window's Close home (only one event location runs at a time); home again whatever happened, and at
	// the player's level before (its rewards would open the features that other tests find shut).
	internal static void PlayEventLocation<TVictory>(int locationItemId, ItemPrice win, string victoryWindow, System.Action play) where TVictory : UIBaseWindow
	{
		var player = new Dictionary<string, object>();
		PlayerProfileManager.Instance.Store(player);
		LocationManager.Instance.StartLocation(locationItemId);
		try
		{
			play();
			WindowsManager.Instance.CloseAllWindows();
			Tools.Deposit(new Pay { m_Items = new[] { win } }, GameTransactionContextType.location);
			TVictory victory = MapPlay.Window<TVictory>();
			Assert.Equal(victoryWindow, victory.name);
			MapPlay.Field<UIBaseButton>(victory, "m_CloseButton").gameObject.SendMessage("OnClick");
			WaitForLocation(Location.DEFAULT_ITEM_ID);
		}
		finally
		{
			if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
			{
				GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
				WaitForLocation(Location.DEFAULT_ITEM_ID);
			}
			PlayerProfileManager.Instance.Restore(player);
		}
		Assert.Equal(LocationState.Idle, LocationManager.Instance.FindLocation(locationItemId).State);
	}

	static string Label(UIBaseWindow window, string path)
	{
		return window.transform.Find(path).GetComponent<UILabel>().text;
	}

	// The coffee event's rewards as its tutorial opens them.
	[Fact]
	public void TheCoffeeRewardsWindowShowsTheLocationAndCloses()
	{
		QuarterTests.Ready();
		Location isles = LocationManager.Instance.FindLocation(Isles);
		var coffee = QuarterTests.Open<UICoffeeLocationInfoWindow>(new UICoffeeLocationInfoWindow.ContextData { m_Item = isles.Item, m_Parameters = isles.CurrentLevelParameters, m_PlayerValue = 4 });
		Assert.Equal(LocMan.GetStr(isles.Item.m_itemNameKey), Label(coffee, "Caption"));
		Assert.Equal("4", Label(coffee, "PlayerValueLabel"));
		Assert.Equal(2, coffee.LocateWidget("LAST_REWARD").transform.childCount); // 300 silver and 20 experience
		QuarterTests.ClickToClose(coffee, coffee.transform.Find("CloseButton").gameObject);
	}

	[Fact]
	public void ALocationWhoseSaleEndsOnTheServersClockIsLostAndItsDefeatShown()
	{
		QuarterTests.Ready();
		QuarterTests.Give(100);
		LocationManager.Instance.StartLocation(Isles);
		WaitForLocation(Isles);
		Location isles = LocationManager.Instance.FindLocation(Isles);
		ServerTests.Send(new GameResumeCommand()); // once the commands before it (the isles' own game.resume) have had their answers
		long now = Tools.GetUnixTimeInSeconds();
		LogicTimeManager.Instance.SetServerTime(now); // as a server command's answer sets it
		// game.resume's map_instance_list: the isles on sale until five seconds from now
		LocationManager.Instance.RefreshLocationsWithServerProfiles(new List<LocationServerProfile> { new LocationServerProfile { m_ItemId = Isles, m_StartTimestamp = now - 60, m_FinishTimestamp = now + 5 } });
		Assert.InRange(isles.LifeTime - isles.ElapsedTime, 4f, 5.01f);
		Game.Run(6);
		LocationManager.Instance.RefreshLocationsWithServerProfiles(new List<LocationServerProfile> { new LocationServerProfile { m_ItemId = Isles } }); // no sale time, for the other tests
		Assert.Equal(LocationState.Idle, isles.State);
		Assert.Equal(1, isles.TotalDefeatCount);

		UIBaseWindow defeat = MapPlay.Window<UILocationDefeatWindow>();
		Assert.Equal("You lost.", Label(defeat, "MessageLabel"));
		Assert.Equal(LocMan.GetStr("item_name381"), Label(defeat, "CharacterLabel"));
		MapPlay.Field<UIBaseButton>(defeat, "m_CloseButton").gameObject.SendMessage("OnClick");
		WaitForLocation(Location.DEFAULT_ITEM_ID);
	}

	[Fact]
	public void TheWinterPassIsWonBeforeItsRivalAndShowsTheWinterVictory()
	{
		QuarterTests.Ready();
		QuarterTests.Give(200);
		LocationManager.Instance.StartLocation(Location.CHRISTMAS_ITEM_ID);
		WaitForLocation(Location.CHRISTMAS_ITEM_ID);
		Location winter = LocationManager.Instance.FindLocation(Location.CHRISTMAS_ITEM_ID);
		int won = winter.TotalVictoryCount; // the snow tutorial's test wins it too
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(Oil, 50) } }, GameTransactionContextType.location);
		Game.Run(2);
		Assert.Equal(won + 1, winter.TotalVictoryCount);

		UIBaseWindow victory = MapPlay.Window<UILocationVictoryWinterWindow>();
		Assert.Equal("You won!", Label(victory, "MessageLabel"));
		Assert.True(victory.transform.Find("Snow").gameObject.activeSelf); // the Christmas location
		MapPlay.Field<UIBaseButton>(victory, "m_CloseButton").gameObject.SendMessage("OnClick");
		WaitForLocation(Location.DEFAULT_ITEM_ID);
	}

	[Theory]
	[InlineData("UILocationVictoryWindow")]
	[InlineData("UILocationVictoryWinterWindow")]
	public void AVictoryWindowWithoutItsLocationClosesAtOnceAndLeavesTheWindowsList(string victoryWindow)
	{
		QuarterTests.Ready();
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow(victoryWindow, null, true);
		Game.Run(1);
		Assert.DoesNotContain(victoryWindow, WindowsManager.Instance.GetAllWindowsNames());
	}

	[Fact]
	public void ALocationIsNotStartedWithoutItsPrice()
	{
		QuarterTests.Ready();
		Location isles = LocationManager.Instance.FindLocation(Isles);
		QuarterTests.TakeAllMoney();
		GameManager game = GameManager.Instance;

		LocationManager.Instance.StartLocation(Isles);
		Game.Run(1);
		Assert.Equal(LocationState.Idle, isles.State);
		Assert.Same(game, GameManager.Instance);
		Assert.Equal(Location.DEFAULT_ITEM_ID, GameManager.LocationItemId);
	}

	[Fact]
	public void CityReputationIsCappedAtItsLevelAndBoughtForItsPrice()
	{
		QuarterTests.Ready();
		CityScreenLogic city = CityScreenManager.Instance.GetCity(1002);
		int reputation = city.m_reputation;
		Assert.Equal(0, city.m_level);
		QuarterTests.TakeAllMoney();
		Assert.False(city.BuyReputation());
		Assert.Equal(reputation, city.m_reputation);

		QuarterTests.Give(500);
		Assert.True(city.BuyReputation());
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(100, city.m_reputation);
		city.AddReputation(50);
		Assert.Equal(100, city.m_reputation);
		Assert.True(city.AdministartionQuarter.CheckReputation());
	}
}
