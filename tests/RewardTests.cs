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
		var window = Assert.IsType<UIDailyRewardWindow>(WindowsManager.Instance.ActiveWindow);
		Assert.Equal(new[] { "Day 1", "Day 2", "Day 5" }, window.transform.Find("RewardListView").GetComponentsInChildren<UIDailyRewardItem>()
			.OrderBy(i => i.name).Select(i => i.transform.Find("DayLabel").GetComponent<UILabel>().text));
		window.transform.Find("CloseButton").gameObject.SendMessage("OnClick");
		Assert.False(ServerPendingRewardManager.Instance.IsRewardAccepable(9001));
		RunUntil(() => PlayerProfileManager.Instance.MoneyGame == silver + 70, 15);
		Assert.Equal(silver + 70, PlayerProfileManager.Instance.MoneyGame);
		Assert.IsType<UILevelUpWindow>(WindowsManager.Instance.ActiveWindow);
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
}
