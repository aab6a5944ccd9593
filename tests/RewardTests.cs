using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Xunit;

public class RewardTests
{
	// A pending reward as the server sends it, read by the game's own parser.
	public static ServerPendingReward Parse(string json)
	{
		return ServerPendingRewardParser.Parse((Dictionary<string, object>)Json.Deserialize(json));
	}

	// Clicks a button of the window and lets the click's frames run.
	static void Click(UIBaseWindow window, string button)
	{
		window.transform.Find(button).gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
	}

	static void RunUntil(System.Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.1f) Game.Run(0.1f);
	}

	[Fact]
	public void TheDailyRewardWindowShowsTheDaysInOrderGivesTheBonusWhenClosedAndLetsTheQueueGoOn()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		var reward = (ServerPendingRewardDailyBonus)Parse("{\"id\":9001,\"reward_type\":2,\"money_game\":70,\"money_real\":0,\"exp\":0,\"items\":{},"
			+ "\"meta\":{\"day\":2,\"days\":[{\"day\":2,\"special\":0,\"money_game\":70,\"money_real\":0,\"exp\":0,\"items\":{}},"
			+ "{\"day\":1,\"special\":0,\"money_game\":50,\"money_real\":0,\"exp\":0,\"items\":{}},{\"day\":5,\"special\":1,\"money_game\":0,\"money_real\":3,\"exp\":0,\"items\":{}}]}}");
		int silver = PlayerProfileManager.Instance.MoneyGame;
		// as ServerPendingRewardManager.ProcessDailyReward does, then a level-up behind it
		WindowsManager.Instance.EnqueueWindow("UIDailyRewardWindow", new UIDailyRewardWindow.ContextData { m_ServerReward = reward });
		WindowsManager.Instance.EnqueueWindow("UILevelUpWindow", PlayerProfileManager.Instance.PlayerLevel);
		RunUntil(() => WindowsManager.Instance.ActiveWindow is UIDailyRewardWindow, 5);
		Game.Run(0.5f);
		var window = QuarterTests.Active<UIDailyRewardWindow>();
		Assert.Equal(new[] { "Day 1", "Day 2", "Day 5" }, window.transform.Find("RewardListView").GetComponentsInChildren<UIDailyRewardItem>()
			.OrderBy(i => i.name).Select(i => i.transform.Find("DayLabel").GetComponent<UILabel>().text));
		Click(window, "CloseButton");
		Assert.False(ServerPendingRewardManager.Instance.IsRewardAccepable(9001));
		RunUntil(() => PlayerProfileManager.Instance.MoneyGame == silver + 70, 15);
		Assert.Equal(silver + 70, PlayerProfileManager.Instance.MoneyGame);
		QuarterTests.Active<UILevelUpWindow>();
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void ADropOnTheMapIsCollectedByAClick()
	{
		Game.Boot();
		DropManager drops = DropManager.Instance;
		drops.AutocollectEnabled = false;
		int silver = PlayerProfileManager.Instance.MoneyGame;
		Vector3 position = GameManager.Instance.MainCamera.transform.position;
		drops.EmitDrop(position, new GameMoneyDrop(40, GameTransactionContextType.mapEvent, 0));
		Game.Run(1);
		UIDropView view = Object.FindObjectsOfType<UIDropView>().Single(v => v.Drop.Amount == 40);
		Game.Run(5);
		Assert.Equal(silver, PlayerProfileManager.Instance.MoneyGame);
		view.gameObject.SendMessage("OnClick");
		Game.Run(2);
		Assert.Equal(silver + 40, PlayerProfileManager.Instance.MoneyGame);
		Assert.Empty(drops.DropRegistry);
		Assert.True(view == null);
		drops.AutocollectEnabled = true;
	}

	// Each drop flies to its place on the HUD: silver, gold and experience to their counters, a transport to the depot.
	[Fact]
	public void ADropFliesToItsCounterOnTheHud()
	{
		Game.Boot();
		GUIManager gui = GUIManager.Instance;
		Transform hud = gui.TopHud.transform;
		var points = new Dictionary<Drop, Transform> { { new GameMoneyDrop(1, GameTransactionContextType.mapEvent, 0), hud.Find("Silver") },
			{ new RealMoneyDrop(1, GameTransactionContextType.mapEvent, 0), hud.Find("Gold") }, { new ExperienceDrop(1), hud.Find("Experience") },
			{ new ItemDrop(1, 747, false, GameTransactionContextType.mapEvent, 0), gui.BottomHudPanel.RightPanel.m_DepoButton.transform } };
		foreach (var point in points)
			Assert.Same(point.Value, gui.GetDropCollectionPoint(point.Key.GetCollectionPointId()));
	}

	// What the player has of an item: in the inventory, or used (a transport).
	static int Owned(int itemId)
	{
		return InventoryManager.Instance.GetSlot(itemId).Amount + TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == itemId);
	}

	// An offer as the server sends it: read by NewOffer.Parse, taken in by NewOfferManager and opened by it.
	[Theory]
	[InlineData(31, 99, 50, 0, 3, typeof(UIOfferWindow), "Buy for 3")]
	[InlineData(7, 99, 10, 100, 0, typeof(UIOfferWindowSpecial), "Buy for 100")]
	[InlineData(32, 746, 1, 0, 20, typeof(UIBuyGoldTrainWindow), "Skywhale")]
	public void AnOfferOpensItsWindowAndBuyingItTakesItsPriceAndGivesItsItems(int id, int itemId, int amount, int silverPrice, int goldPrice, System.Type windowType, string label)
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		NewOfferManager.Instance.DoNotLoadOffersFormServer = true; // no list from the server replaces the offer meanwhile
		ServerTests.Send(new ServerPendingRewardCommand(new List<long>())); // answered after a list already asked for
		NewOffer offer = NewOffer.Parse((Dictionary<string, object>)Json.Deserialize("{\"id\":" + id + ",\"money_game\":" + silverPrice + ",\"money_real\":" + goldPrice
			+ ",\"service_market_name\":\"\",\"left_time\":3600,\"close_on_execute\":1,\"name_key\":\"bank_manager_action\",\"desc_key\":\"bank_manager_sale\",\"items\":{\"" + itemId + "\":" + amount + "}}"));
		NewOfferManager.Instance.ProcessServerOffers(new List<NewOffer>(NewOfferManager.Instance.Offers) { offer });
		WindowsManager.Instance.CloseAllWindows();
		PlayerProfileManager.Instance.AddMoney(silverPrice, goldPrice);
		int silver = PlayerProfileManager.Instance.MoneyGame, gold = PlayerProfileManager.Instance.MoneyReal, had = Owned(itemId);
		NewOfferManager.Instance.OpenOfferWindow(offer, false);
		UIBaseWindow window = null;
		for (int i = 0; i < 30 && window == null; i++, Game.Run(0.1f)) window = Object.FindObjectsOfType<UIBaseWindow>().FirstOrDefault(w => w.GetType() == windowType && WindowsManager.Instance.GetAllWindowsNames().Contains(w.name));
		Assert.IsType(windowType, window);
		Assert.Contains(window.GetComponentsInChildren<UILabel>(), l => l.text == label);
		window.GetComponentsInChildren<UIBaseButton>().First(b => b.name == "BuyButton").gameObject.SendMessage("OnClick");
		UIPurchaseConfirmWindow confirm = null; // a gold price is confirmed first
		for (int i = 0; i < 30 && confirm == null && goldPrice > 0; i++, Game.Run(0.1f)) confirm = Object.FindObjectsOfType<UIPurchaseConfirmWindow>().FirstOrDefault(w => WindowsManager.Instance.GetAllWindowsNames().Contains(w.name));
		Game.Run(0.5f);
		if (confirm != null)
		{
			Click(confirm, "m_ActionButton");
		}
		Assert.Equal(silver - silverPrice, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(gold - goldPrice, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(had + amount, Owned(itemId));
		Assert.DoesNotContain(offer, NewOfferManager.Instance.Offers);
		Assert.DoesNotContain(window.name, WindowsManager.Instance.GetAllWindowsNames());
		WindowsManager.Instance.CloseAllWindows();
		NewOfferManager.Instance.DoNotLoadOffersFormServer = false;
	}

	[Fact]
	public void AReputationRewardIsTakenFromItsShieldsWindow()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		var reward = (ServerPendingRewardReputationLeaderboard)Parse("{\"id\":9002,\"reward_type\":7,\"money_game\":30,\"money_real\":0,\"exp\":0,"
			+ "\"items\":{\"99\":5},\"meta\":{\"item_id\":1001,\"place\":2}}");
		int silver = PlayerProfileManager.Instance.MoneyGame, coal = InventoryManager.Instance.GetSlot(99).Amount;
		ReputationEventManager.Instance.RegisterPendingReward(reward);
		GUIManager.Instance.LeftHud.ShieldPanel.GetView(ReputationEventManager.Instance).m_button.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var window = QuarterTests.Active<UIReputationRewardWindow>();
		Assert.Equal(2, window.GetComponentsInChildren<UIResourceItem>().Length);
		Click(window, "AcceptButton");
		Assert.DoesNotContain(window.name, WindowsManager.Instance.GetAllWindowsNames());
		Assert.Equal(silver + 30, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(coal + 5, InventoryManager.Instance.GetSlot(99).Amount);
		Assert.Null(GUIManager.Instance.LeftHud.ShieldPanel.GetView(ReputationEventManager.Instance));
	}

	[Fact]
	public void TheReputationRewardInfoWindowShowsThePlacesReward()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		var data = new ReputationEventRevardData { m_Place = 3, m_MoneyGame = 100, m_Items = { { 99, 1 } } };
		WindowsManager.Instance.OpenWindow("UIReputationRevardInfoWindow", data);
		Game.Run(1);
		var window = QuarterTests.Active<UIReputationRevardInfoWindow>();
		Assert.Equal("The reward for place 3", window.transform.Find("DescriptionLabel").GetComponent<UILabel>().text);
		Assert.Equal(2, window.GetComponentsInChildren<UIResourceItem>().Length);
		Click(window, "CloseButton");
		Assert.DoesNotContain(window.name, WindowsManager.Instance.GetAllWindowsNames());
	}

	[Fact]
	public void APromoCodeByDeepLinkGivesItsRewardOnceAndAnUnknownOneNothing()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		PlayerProfileManager player = PlayerProfileManager.Instance;
		int silver = player.MoneyGame, gold = player.MoneyReal;
		// the desktop's deep-link stand-in never has one: the link as the manager reads it after its scheme
		System.Action<string> deeplink = code => typeof(DeepLinkingManager).GetMethod("ProcessDeeplink", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(DeepLinkingManager.Instance, new object[] { "//promocode/" + code });
		deeplink("TRANSPORT");
		ServerTests.RunUntil(() => WindowsManager.Instance.IsWindowExistsOrEqueued("UIPurchaseCompleteWindowEx"));
		Assert.Equal(silver + 1000, player.MoneyGame);
		Assert.Equal(gold + 5, player.MoneyReal);
		WindowsManager.Instance.CloseAllWindows();

		deeplink("TRANSPORT");
		deeplink("NOSUCHCODE");
		ServerTests.Send(new ServerPendingRewardCommand(new List<long>())); // answered after them: the commands go out in turn
		Game.Run(0.5f);
		Assert.Equal(silver + 1000, player.MoneyGame);
		Assert.Equal(gold + 5, player.MoneyReal);
		Assert.False(WindowsManager.Instance.IsWindowExistsOrEqueued("UIPurchaseCompleteWindowEx"));
	}
}
