using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The game's requests to its server (here the stand-in the tests start), through the game's own managers.
public class ServerTests
{
	const int City = 1001, BonusResource = 76, OfferResource = 100;

	// Runs frames, at about real time for the web requests, until done or for the given game time.
	internal static void RunUntil(Func<bool> done, float seconds = 10)
	{
		for (float t = 0; t < seconds && !done(); t += 0.1f)
		{
			Game.Run(0.1f);
			System.Threading.Thread.Sleep(30);
		}
	}

	// Sends the game's command as its managers do and waits for its answer.
	internal static T Send<T>(T command) where T : ServerCommand
	{
		bool completed = false;
		command.Completed += c => completed = true;
		ServerCommandTransport.Instance.EnqueueCommand(command);
		RunUntil(() => completed);
		Assert.True(completed);
		return command;
	}

	[Fact]
	public void TheServerGivesBackTheProfileTheGameSavedUnderItsUserAndNoneForAnUnknownUser()
	{
		TutorialTests.FinishTutorials();
		PlayerProfileManager player = PlayerProfileManager.Instance;
		Game.Manager.StoreImmediate();
		int silver = player.MoneyGame; // as saved (the game goes on while the answer comes)
		Game.Manager.StorageController.SendProfileToServer(true);
		LoadProfileCommand load = Send(new LoadProfileCommand(player.UserId));
		Assert.Equal(player.UserId, load.Metadata.UserId);
		Assert.Equal(silver, load.Metadata.Silver);
		Assert.Equal(player.UserId, ((Dictionary<string, object>)((Dictionary<string, object>)load.Profile["PlayerProfileManager"])["player_data"])["user_id"]);
		Assert.Null(Send(new LoadProfileCommand(Guid.NewGuid().ToString())).Profile);
	}

	[Fact]
	public void ACommandWhoseCompletedHandlerThrowsLeavesTheNextCommandsSent()
	{
		Game.Boot();
		var first = new LoadProfileCommand(Guid.NewGuid().ToString());
		first.Completed += c => { throw new InvalidOperationException("a listener's fault"); };
		ServerCommandTransport.Instance.EnqueueCommand(first);
		Assert.Null(Send(new LoadProfileCommand(Guid.NewGuid().ToString())).Profile);
	}

	[Fact]
	public void TheBankHasSixGoldAndSixSilverServices()
	{
		Game.Boot();
		BankManager bank = BankManager.Instance;
		RunUntil(() => bank.GetBankSilverService(6) != null);
		for (int position = 1; position <= 6; position++)
		{
			Assert.True(bank.GetBankGoldService(position).money_real > 0);
			Assert.True(bank.GetBankSilverService(position).money_game > 0);
		}
	}

	[Fact]
	public void AOneTimeInGameOfferIsBoughtForItsSilverAndNoLongerListed()
	{
		QuarterTests.Ready();
		NewOfferManager offers = NewOfferManager.Instance;
		RunUntil(() => offers.Offers.Count > 0);
		Assert.Contains(offers.Offers, o => o.InAppPriceProductId != "");
		NewOffer offer = offers.Offers.Single(o => o.InGamePriceSilver > 0);
		QuarterTests.Give(offer.InGamePriceSilver);
		int silver = PlayerProfileManager.Instance.MoneyGame, resource = InventoryManager.Instance.GetSlot(OfferResource).Amount;
		Assert.True(offers.ApplyOffer(offer.Id));
		Assert.Equal(silver - offer.InGamePriceSilver, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(resource + offer.RewardItems.Single(i => i.m_ItemId == OfferResource).m_Amount, InventoryManager.Instance.GetSlot(OfferResource).Amount);
		// asked again, as on resume: the server no longer lists it
		offers.OnPause(false);
		RunUntil(() => false, 2);
		Assert.DoesNotContain(offers.Offers, o => o.Id == offer.Id);
		Assert.Contains(offers.Offers, o => o.InAppPriceProductId != "");
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheCityReputationWindowShowsTheCitysBonusResourceAndLocksItsBuyButtonOnceBought()
	{
		QuarterTests.Ready();
		Assert.Equal(BonusResource, CityReputationManager.Instance.GetCityReputation(City).ResourceId);
		CityScreenLogic city = CityScreenManager.Instance.GetCity(City);
		city.AddReputation(-city.m_reputation);
		UICityReputationWindow window = QuarterTests.Open<UICityReputationWindow>(city.CityLogic);
		Assert.Equal(LocMan.GetStr("item_name" + City), window.transform.Find("CityNameLabel").GetComponent<UILabel>().text);
		Assert.Equal(LocMan.GetStr("item_name" + BonusResource), window.transform.Find("ResourceView/NameLabel").GetComponent<UILabel>().text);
		UIBaseButton buy = window.transform.Find("RapidContainer/RapidButton").GetComponent<UIBaseButton>();
		Assert.False(buy.Locked);
		QuarterTests.Give(city.m_priceGameReputationIncrease);
		buy.gameObject.SendMessage("OnClick");
		Assert.Equal(city.m_maxReputationForCurrentLevel, city.m_reputation);
		Assert.True(buy.Locked);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheDailyBonusComesOnceADayAsAPendingRewardThatTheServerForgetsOnceTaken()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		ServerPendingRewardManager rewards = ServerPendingRewardManager.Instance;
		// asked again, as on resume: the bonus asked for at the start is handed to its window
		rewards.OnPause(false);
		RunUntil(() => WindowsManager.Instance.IsWindowExistsOrEqueued("UIDailyRewardWindow"));
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UIDailyRewardWindow"));
		Send(new DailyRewardCommand());
		ServerPendingRewardDailyBonus bonus = Send(new ServerPendingRewardCommand(new List<long>())).PendingRewards.OfType<ServerPendingRewardDailyBonus>().Single();
		Assert.Equal(1, bonus.Meta.CurrentDayNumber);
		Assert.Equal(bonus.Meta.DailyRewards.Single(d => d.m_DayNumber == 1).m_Reward.m_GameMoney, bonus.Pay.m_GameMoney);

		rewards.AcceptServerPendingReward(bonus);
		RunUntil(() => false, 7);
		Assert.Empty(Send(new ServerPendingRewardCommand(new List<long>())).PendingRewards);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void ACitysReputationLeaderboardListsTheReputationSavedThisWeekAndItsRewards()
	{
		Game.Boot();
		Assert.True(Send(new SaveReputationEventCommand(1, new Dictionary<int, long> { { City, 40 } })).Succeeded);
		ReputationEventManager events = ReputationEventManager.Instance;
		string me = PlayerProfileManager.Instance.UserId;
		ReputationEventCityData data = events.GetPlayerDataByCityID(City);
		RunUntil(() => (data = events.GetPlayerDataByCityID(City)) != null && data.m_TopDataList.Any(p => p.m_UserID == me));
		Assert.Equal(40, data.m_TopDataList.Single(p => p.m_UserID == me).m_Score);
		Assert.Equal(City, data.GetRewardByPlace(1).m_CityItemId);
	}

	[Fact]
	public void AStatisticsReportIsTakenByTheServerAndABatchThatCannotReachItStaysToBeSentAgain()
	{
		QuarterTests.Ready();
		Assert.True(StatisticsBatcher.SmallBatchModeEnabled); // a beginner's reports go out one by one
		RunUntil(() => StatisticsBatchFilesCache.GetOldestFilePath() == null, 30); // the batches before sent
		Func<bool> reporting = () => MapPlay.Field<bool>(StatisticsManager.Instance, "m_ReportingInProgress");
		string host = new Uri(GameConfig.GetActiveConfig().ServerPath).Host, server = UnityEngine.Engine.HostMap[host];
		var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		closed.Start();
		closed.Stop();
		UnityEngine.Engine.HostMap[host] = closed.LocalEndpoint.ToString(); // nothing listens there
		string batch;
		try
		{
			StatisticsManager.Instance.ReportGameLoadingTime(1);
			batch = StatisticsBatchFilesCache.GetOldestFilePath();
			Assert.StartsWith(StatisticsBatchFilesCache.Folder, batch);
			RunUntil(reporting, 15);
			RunUntil(() => !reporting());
			Assert.True(System.IO.File.Exists(batch));
		}
		finally
		{
			UnityEngine.Engine.HostMap[host] = server;
		}
		RunUntil(() => !System.IO.File.Exists(batch));
		Assert.False(System.IO.File.Exists(batch));
	}
}
