using Drameren;
using Xunit;

public class ResearchTests
{
	// The research back to not researched (researches run once per game), with the given state of the one before it.
	static Research Fresh(int itemId, ResearchState before = ResearchState.Researched)
	{
		TutorialTests.FinishTutorials();
		ResearchManager.Instance.FindResearch(5101).State = before;
		Research research = ResearchManager.Instance.FindResearch(itemId);
		research.State = ResearchState.NotResearched;
		research.RemainingTime = 0;
		QuarterTests.TakeAllMoney();
		return research;
	}

	[Fact]
	public void StartingAResearchInItsWindowTakesItsPriceAndItFinishesAfterItsTime()
	{
		Research research = Fresh(5101, ResearchState.NotResearched);
		QuarterTests.Give(250);
		// at the level that opens research (the profile is put back below), the research window as the science quarter's
		// research button opens it, the research's item, then its info window's button
		PlayerProfileManager player = PlayerProfileManager.Instance;
		var profile = new System.Collections.Generic.Dictionary<string, object>();
		player.Store(profile);
		player.AddExperience(player.FindPlayerLevelDataForLevel(3).m_experience - player.Experience);
		QuarterTests.Open<UIResearchWindow>(new UIResearchWindow.ContextData()).ResearchTree.FindResearchWidget(5101).MainButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		QuarterTests.Active<UIResearchInfoWindow>().LocateWidget("RESEARCH").SendMessage("OnClick");
		Assert.Equal(ResearchState.Researching, research.State);
		Assert.Equal(50, PlayerProfileManager.Instance.MoneyGame);
		Game.Run(55);
		Assert.Equal(ResearchState.Researching, research.State);
		Game.Run(6);
		Assert.Equal(ResearchState.Researched, research.State);
		Assert.True(WindowsManager.Instance.IsWindowExistsOrEqueued("UINewResearchWindow"));
		WindowsManager.Instance.CloseAllWindows();
		player.Restore(profile);
	}

	[Fact]
	public void AResearchWaitsForTheOneBeforeItAndItsPriceAndTakesNothingWhenRefused()
	{
		Research research = Fresh(5102, ResearchState.Researching);
		QuarterTests.Give(0, 5);
		var error = new OptionalOut<GameError>();
		Assert.False(ResearchManager.Instance.StartResearching(research, error));
		Assert.IsType<RequireResearchError>(error.Value);

		research = Fresh(5102);
		QuarterTests.Give(0, 4);
		Assert.False(ResearchManager.Instance.StartResearching(research));
		Assert.Equal(ResearchState.NotResearched, research.State);
		Assert.Equal(4, PlayerProfileManager.Instance.MoneyReal);
		QuarterTests.Give(0, 1);
		Assert.True(ResearchManager.Instance.StartResearching(research));
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
	}

	[Fact]
	public void AResearchIsFinishedAtOnceForGoldAndUnlocksItsEngineModification()
	{
		TransportEngine engine = TransportTests.NewEngine(16);
		Research research = Fresh(5102);
		QuarterTests.Give(900, 5, new ItemPrice(3001, 1), new ItemPrice(3002, 1));
		TransportModificationController mods = TransportManager.Instance.ModificationController;
		Assert.True(mods.UpgradeEngine(engine));
		Assert.False(mods.CheckUpgradeEngine(engine));
		Assert.True(ResearchManager.Instance.StartResearching(research));
		var rapid = new ResearchRapidProxy(research);

		Assert.False(rapid.Rapid());
		Assert.Equal(ResearchState.Researching, research.State);
		QuarterTests.Give(0, 2);
		Assert.True(rapid.Rapid());
		Assert.Equal(ResearchState.Researched, research.State);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		Assert.IsType<TransportEngine>(ResearchUtility.GetRedirectFromResearchTarget(research));
		Assert.True(mods.UpgradeEngine(engine));
		Assert.Equal(2, engine.Modification.Level);
		int silver = PlayerProfileManager.Instance.MoneyGame;
		Assert.NotNull(mods.ClaimMaxUpgradeReward(engine));
		Assert.Null(mods.ClaimMaxUpgradeReward(engine));
		Assert.Equal(silver + 500, PlayerProfileManager.Instance.MoneyGame);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void ARunningResearchKeepsItsRemainingTimeThroughSaving()
	{
		Research research = Fresh(5102);
		QuarterTests.Give(0, 5);
		Assert.True(ResearchManager.Instance.StartResearching(research));
		Game.Run(10);
		var data = new System.Collections.Generic.Dictionary<string, object>();
		ResearchManager.Instance.Store(data);
		research.State = ResearchState.NotResearched;
		research.RemainingTime = 0;

		Assert.True(ResearchManager.Instance.Restore(MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(data)) as System.Collections.Generic.Dictionary<string, object>));
		Assert.Equal(ResearchState.Researching, research.State);
		Assert.InRange(research.RemainingTime, 589f, 591f);
		Assert.Equal(ResearchState.Researched, ResearchManager.Instance.FindResearch(5101).State);
	}

	[Fact]
	public void TheResearchWindowStaysShutBelowTheFeaturesLevel()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		Assert.True(PlayerProfileManager.Instance.PlayerLevel < GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ResearchFeatureLockLevel));
		UnityEngine.GameObject.Find("ResearchButton").SendMessage("OnClick");
		Game.Run(4);
		Assert.False(WindowsManager.Instance.IsWindowExistsOrEqueued("UIResearchWindow"));
		WindowsManager.Instance.CloseAllWindows();
	}
}
