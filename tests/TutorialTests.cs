using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// Ends the tutorials that are running or start meanwhile (the game's skip: Discard), so that a test sees the game's usual rules.
	internal static void FinishTutorials()
	{
		Game.Boot();
		for (int i = 0, idle = 0; i < 100 && idle < 5; i++, Game.Run(0.2f))
		{
			idle = TutorialManager.Instance.ActiveTutorial == null ? idle + 1 : 0;
			TutorialManager.Instance.ActiveTutorial?.Discard();
		}
		Assert.Null(TutorialManager.Instance.ActiveTutorial);
	}

	// Plays a running tutorial as its messages say (clicks the tutorial button wherever it shows) until it is over, and
	// checks that it got through its phases to the last: a failing phase would end it early.
	internal static void DriveToEnd(Tutorial tutorial, IEnumerable<TutorialPhase> source, float seconds = 60)
	{
		var phases = new List<string>();
		tutorial.PhaseFinishEvent += (t, p) => phases.Add(p.GetType().Name);
		for (float time = 0; time < seconds && tutorial.State != TutorialState.Finished; time += 0.5f, Game.Run(0.5f))
			GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().FirstOrDefault(b => b.gameObject.activeInHierarchy)?.gameObject.SendMessage("OnClick");
		List<string> all = source.Select(p => p.GetType().Name).ToList();
		Assert.NotEmpty(phases);
		Assert.Equal(string.Join(", ", all.Skip(all.Count - phases.Count)), string.Join(", ", phases)); // those done before the drive began aside
		Assert.Equal(TutorialState.Finished, tutorial.State);
	}

	// The tutorial started as the game starts it: not among the completed ones, and its quest among the actual quests (as
	// when a stored profile has its parents closed); then played to its end. The actual quests are put back after.
	internal static void PlayQuestTutorial(int tutorialId, int questItemId, IEnumerable<TutorialPhase> source, float seconds = 60)
	{
		FinishTutorials();
		var profile = new Dictionary<string, object>();
		TutorialManager.Instance.Store(profile);
		profile["completed"] = ((List<object>)profile["completed"]).Where(id => (int)id != tutorialId).ToList();
		TutorialManager.Instance.Restore(profile);
		Quest quest = QuestManager.Instance.GetQuest(questItemId);
		if (!QuestManager.Instance.ActualQuests.Contains(quest))
			QuestManager.Instance.ActualQuests.Add(quest);
		Game.Run(0.1f);
		Tutorial tutorial = TutorialManager.Instance.ActiveTutorial;
		Assert.Equal(tutorialId, tutorial?.Id);
		DriveToEnd(tutorial, source, seconds);
		WindowsManager.Instance.CloseAllWindows();
		QuestManager.Instance.RefreshActualQuests();
		FinishTutorials();
	}

	[Fact]
	public void TheFirstTutorialRunsItsPhasesInOrderBlocksSavingAndDoesNotRestartOnceDone()
	{
		Game.Boot();
		FinishTutorials();
		TutorialManager tutorials = TutorialManager.Instance;
		var profile = new Dictionary<string, object>();
		tutorials.Store(profile);
		profile["completed"] = ((List<object>)profile["completed"]).Where(id => (int)id != TutorialBuilder.FIRST_TUTORIAL_ID).ToList();
		tutorials.Restore(profile);
		Game.Run(0.1f);
		if (QuestManager.Instance.ActualQuests.Contains(QuestManager.Instance.GetQuest(TutorialBuilder.FIRST_TUTORIAL_QUEST_ITEM_ID)))
			Assert.Equal(TutorialBuilder.FIRST_TUTORIAL_ID, tutorials.ActiveTutorial.Id);
		else
			Assert.True(tutorials.StartTutorial(TutorialBuilder.FIRST_TUTORIAL_ID));
		Tutorial tutorial = tutorials.ActiveTutorial;
		var phases = new List<string>();
		tutorial.PhaseFinishEvent += (t, p) => phases.Add(p.GetType().Name);
		Assert.False(Game.Manager.StorageController.AllowStoreProfileFlag);
		Game.Run(3);
		Assert.Equal(new[] { "PhaseWaitForSeconds", "PhaseSetQuestAndSocialPanelsVisibility", "PhaseShowMessage" }, phases.Take(3));
		for (int i = 0; i < 2; i++, Game.Run(1))
			GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().Single(b => b.gameObject.activeSelf).gameObject.SendMessage("OnClick");
		// the first map click finds its mine (group 5) and goes on
		Assert.Equal(new[] { "PhaseWaitForClick", "PhaseShowMessage", "PhaseClickMapMine", "PhaseSendTutorialStatistic" }, phases.Skip(3).Take(4));
		Assert.Same(tutorial, tutorials.ActiveTutorial);
		tutorial.Discard();
		Game.Run(1);
		WindowsManager.Instance.CloseAllWindows();
		Assert.Equal(TutorialState.Finished, tutorial.State);
		Assert.True(tutorials.IsFirstTutorialCompleted());
		Assert.True(Game.Manager.StorageController.AllowStoreProfileFlag);
		var stored = new Dictionary<string, object>();
		tutorials.Store(stored);
		tutorials.Restore(stored);
		Assert.True(tutorials.IsFirstTutorialCompleted());
		Assert.NotEqual(TutorialBuilder.FIRST_TUTORIAL_ID, tutorials.ActiveTutorial?.Id);
	}

	[Fact]
	public void AClickPhasePassesTheTutorialButtonsClickOnToItsTarget()
	{
		FinishTutorials();
		MapPlay.Mine(14, MineState.WaitingForBuilding); // group 10's mine, not built
		WindowsManager.Instance.CloseAllWindows();
		Game.Run(1);
		var tutorial = new Tutorial(1, new TutorialPhase[] { new PhaseClickMapMine(10) });
		tutorial.Start();
		Game.Run(1);
		UITutorialButton button = GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().Single(b => b.gameObject.activeSelf);
		button.gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.Equal(TutorialState.Finished, tutorial.State);
		QuarterTests.Active<UIMineBuildWindow>();
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void AWaitForClickPhaseGoesOnByItselfAfterItsDelay()
	{
		FinishTutorials();
		var tutorial = new Tutorial(1, new TutorialPhase[] { new PhaseWaitForClick(1) });
		tutorial.Start();
		Game.Run(2);
		Assert.Equal(TutorialState.Finished, tutorial.State);
	}

	[Fact]
	public void TheDurabilityTutorialLeadsFromTheHudThroughTheDepotToTheEnginesRepairSection()
	{
		TransportTests.NewEngine(16);
		Game.Run(2);
		WindowsManager.Instance.CloseAllWindows();
		Assert.True(TutorialManager.Instance.StartTutorial(TutorialBuilder.DURABILITY_TUTORIAL_ID));
		Tutorial tutorial = TutorialManager.Instance.ActiveTutorial;
		var phases = new List<string>();
		UIBaseWindow window = null;
		tutorial.PhaseStartEvent += (t, p) => { phases.Add(p.GetType().Name); window = WindowsManager.Instance.ActiveWindow; };
		for (int i = 0; i < 60 && tutorial.State != TutorialState.Finished; i++, Game.Run(0.5f))
			GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().FirstOrDefault(b => b.gameObject.activeInHierarchy)?.gameObject.SendMessage("OnClick");
		// a failing phase ends a tutorial: it got to its last one, in the engine window the depot's info button opened
		Assert.Equal("PhaseFocusWindowWidget", phases.Last());
		Assert.Equal(UIEngineWindow.WindowSection.Repair, ((UIEngineWindow)window).CurrentSection);
		Assert.True(TutorialManager.Instance.IsTutorialCompleted(TutorialBuilder.DURABILITY_TUTORIAL_ID));
		WindowsManager.Instance.CloseAllWindows();
	}

	// The tutorials that a quest starts and that need no more than an engine of theirs (0: none) in the depot.
	[Theory]
	[InlineData(TutorialBuilder.OLD_DURABILITY_TUTORIAL_ID, typeof(OldDurabilityTutorialPhases), 16)]
	[InlineData(TutorialBuilder.OLD_DISMANTLE_TUTORIAL_ID, typeof(OldDismantleTutorialPhases), 16)]
	[InlineData(TutorialBuilder.UPDATE_22_AUTOHEAL_TUTORIAL_ID, typeof(Update22AutohealTutorialPhases), 16)]
	[InlineData(TutorialBuilder.OLD_CRAFT_TUTORIAL_ID, typeof(OldCraftTutorialPhases), 0)]
	[InlineData(TutorialBuilder.UPDATE_22_CHEST_TUTORIAL_ID, typeof(Update22ChestTutorialPhases), 0)]
	[InlineData(TutorialBuilder.OLD_QUARTER_WINDOW_TUTORIAL_ID, typeof(OldQuarterWindowTutorialPhases), 0)]
	public void AQuestStartedTutorialRunsToItsEndFromItsQuest(int tutorialId, System.Type phases, int engineItemId)
	{
		if (engineItemId != 0)
		{
			TransportTests.NewEngine(engineItemId);
		}
		PlayQuestTutorial(tutorialId, tutorialId, (IEnumerable<TutorialPhase>)System.Activator.CreateInstance(phases));
	}

	// As when the update that brought the reward came: an engine fully upgraded, its reward not yet taken (the tutorial
	// shows such an engine before any other, and an engine whose reward was taken has none to show).
	[Fact]
	public void TheMaxUpgradeTutorialRunsToItsEndAtAFullyUpgradedEnginesReward()
	{
		TransportEngine engine = TransportTests.NewEngine(16);
		engine.Modification.Level = engine.Modification.MaxLevel;
		PlayQuestTutorial(TutorialBuilder.UPDATE_22_MAX_UPGRADE_TUTORIAL_ID, TutorialBuilder.UPDATE_22_MAX_UPGRADE_TUTORIAL_ID, new Update22MaxUpgradeTutorialPhases());
		engine.Modification.Level = 0;
	}

	[Fact]
	public void TheOldResearchTutorialRunsToItsEndFromItsQuest()
	{
		PlayAtResearchLevel(() => PlayQuestTutorial(TutorialBuilder.OLD_RESEARCH_TUTORIAL_ID, TutorialBuilder.OLD_RESEARCH_TUTORIAL_ID, new OldResearchTutorialPhases()));
	}

	// At the level the research quest asks, that opens the research; back at the level the other tests know after.
	static void PlayAtResearchLevel(System.Action play)
	{
		FinishTutorials();
		PlayerProfileManager player = PlayerProfileManager.Instance;
		var before = new Dictionary<string, object>();
		player.Store(before);
		Tools.Deposit(new Pay { m_Experience = System.Math.Max(0, player.FindPlayerLevelDataForLevel(QuestManager.Instance.GetQuest(TutorialBuilder.RESEARCH_TUTORIAL_QUEST_ITEM_ID).ItemData.PlayerLevel).m_experience - player.Experience) }, GameTransactionContextType.quarter);
		play();
		player.Restore(before);
	}

	[Fact]
	public void TheDepotsFirstOpeningStartsTheDepotTutorialAndOnlyOnce()
	{
		FinishTutorials();
		var profile = new Dictionary<string, object>();
		TutorialManager.Instance.Store(profile);
		profile["completed"] = ((List<object>)profile["completed"]).Where(id => (int)id != TutorialBuilder.NEW_DEPO_TUTORIAL_ID).ToList();
		TutorialManager.Instance.Restore(profile);
		for (int i = 0; i < 2; i++)
		{
			GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton.gameObject.SendMessage("OnClick");
			Game.Run(1);
			QuarterTests.Active<UIDepoWindow>();
			Assert.Equal(i == 0 ? TutorialBuilder.NEW_DEPO_TUTORIAL_ID : (int?)null, TutorialManager.Instance.ActiveTutorial?.Id);
			FinishTutorials();
		}
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheDepotTutorialRunsToItsEndWithAFreeEngineInAStationSlotAndOneInReserve()
	{
		FinishTutorials();
		MapPlay.Station(RouteManager.Instance.GetRoute(1)); // city 1001's train station: its slots
		System.Func<bool, bool> free = exploitable => TransportManager.Instance.Engines.Any(e => e.Type == TransportType.Train && !e.Broken && !e.Occupied && e.Exploitable == exploitable);
		for (int i = 0; i < 4 && !(free(true) && free(false)); i++)
			TransportTests.NewEngine(16);
		var profile = new Dictionary<string, object>();
		TutorialManager.Instance.Store(profile);
		profile["completed"] = ((List<object>)profile["completed"]).Where(id => (int)id != TutorialBuilder.NEW_DEPO_TUTORIAL_ID).ToList();
		TutorialManager.Instance.Restore(profile);
		GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton.gameObject.SendMessage("OnClick");
		Game.Run(0.2f);
		Tutorial tutorial = TutorialManager.Instance.ActiveTutorial;
		Assert.Equal(TutorialBuilder.NEW_DEPO_TUTORIAL_ID, tutorial.Id);
		DriveToEnd(tutorial, new NewDepoTutorialPhases());
		QuarterTests.Active<UIDepoWindow>(); // still open when the tutorial is over (the server may have opened another over it)
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void TheResearchTutorialRunsToItsEndFromItsQuest()
	{
		TransportTests.NewEngine(14); // the steam engine, not modified
		PlayAtResearchLevel(() => PlayQuestTutorial(TutorialBuilder.RESEARCH_TUTORIAL_ID, TutorialBuilder.RESEARCH_TUTORIAL_QUEST_ITEM_ID, new ResearchTutorialPhases(0)));
	}

	[Fact]
	public void TheAirTutorialRunsToItsEndFromItsQuest()
	{
		PlayQuestTutorial(TutorialBuilder.AIR_TUTORIAL_ID, TutorialBuilder.AIR_TUTORIAL_QUEST_ITEM_ID, new AirTutorialPhases(0));
		// the flight it started (when there was a plane for it) lands and is paid, so the airports are free again
		Game.Run(301);
		foreach (Contract contract in ContractManager.Instance.AirContracts.Where(c => c.State == ContractState.WaitingForClose))
			ContractRewardUtility.CollectContractReward(contract, Vector3.zero);
	}

	[Fact]
	public void TheCraftTutorialRunsToItsEndFromItsQuest()
	{
		// the crates 3640 (from the contract's drop and the shop) show their gears in the crate window; the steam engine is assembled from a gear
		PlayQuestTutorial(TutorialBuilder.CRAFT_TUTORIAL_ID, TutorialBuilder.CRAFT_TUTORIAL_QUEST_ITEM_ID, new CraftTutorialPhases(0));
	}

	// The winter pass: entering it makes its quest 2716 actual, which starts the snow tutorial: the railway from the prebuilt
	// mine group 92 to the oil field, working from the start, among the pass's mines, then the polar express. The pass is
	// then won with its oil, as only one event location runs at a time.
	[Fact]
	public void TheSnowEventTutorialRunsToItsEndFromItsQuestInTheWinterPass()
	{
		QuarterTests.Ready();
		QuarterTests.Give(200); // the pass's price
		LocationTests.PlayEventLocation<UILocationVictoryWinterWindow>(Location.CHRISTMAS_ITEM_ID, new ItemPrice(76, 50), "UILocationVictoryWinterWindow", () =>
		{
			LocationTests.WaitForLocation(Location.CHRISTMAS_ITEM_ID);
			Assert.Equal(RouteState.Working, RouteManager.Instance.GetRoute(7110).State);
			Assert.Contains(QuestManager.Instance.ActualQuests, q => q.ItemData.m_itemId == TutorialBuilder.SNOW_EVENT_TUTORIAL_QUEST_ITEM_ID); // the game made it actual there
			PlayQuestTutorial(TutorialBuilder.SNOW_EVENT_TUTORIAL_ID, TutorialBuilder.SNOW_EVENT_TUTORIAL_QUEST_ITEM_ID, new SnowEventTutorialPhases(0));
		});
	}

	// The coffee harvest: entering it makes its quest 4038 actual, which starts the coffee tutorial; the harvest is then
	// won with its coal, and its own victory window takes the player home.
	[Fact]
	public void TheCoffeeEventTutorialRunsToItsEndFromItsQuestInTheCoffeeHarvest()
	{
		QuarterTests.Ready();
		QuarterTests.Give(200);
		LocationTests.PlayEventLocation<UILocationVictoryWindow>(Location.COFFEE_EVENT_ITEM_ID, new ItemPrice(99, 60), "UICoffeeLocationVictoryWindow", () =>
		{
			LocationTests.WaitForLocation(Location.COFFEE_EVENT_ITEM_ID);
			Assert.Contains(QuestManager.Instance.ActualQuests, q => q.ItemData.m_itemId == TutorialBuilder.COFFEE_EVENT_TUTORIAL_QUEST_ITEM_ID); // the game made it actual there
			PlayQuestTutorial(TutorialBuilder.COFFEE_EVENT_TUTORIAL_ID, TutorialBuilder.COFFEE_EVENT_TUTORIAL_QUEST_ITEM_ID, new CoffeeEventTutorialPhases(0), 120);
		});
	}

	[Fact]
	public void TheMineEmployeeTutorialRunsToItsEndFromItsQuestAndTheMineWorksWithTheManagerFromItsDrop()
	{
		MapPlay.CloseWindows();
		MapPlay.WorkingMine(1); // group 1's coal mine works on its route, so group 10's new coal mine waits for its administrator
		MineLogic mine = MapPlay.Mine(14, MineState.WaitAdministrator);
		MapPlay.Route(mine.Routes.First().Id, RouteState.Working);
		TransportTests.NewEngine(16); // and a train for its contracts, in the station's slot
		QuarterTests.Give(0, 0, new ItemPrice(201, 1));
		InventorySlot managers = InventoryManager.Instance.GetSlot(mine.GetAcceptableAdministratorItemId());
		Tools.Withdraw(new Pay { m_Items = new[] { new ItemPrice(managers.Item.m_itemId, managers.Amount) } }, GameTransactionContextType.mine, 0);
		UIMineAdminWindow window = QuarterTests.Open<UIMineAdminWindow>(mine); // an empty slot's find button leads to the mines whose contract drops one
		QuarterTests.ClickToClose(window, window.MineAdminItems[0].m_infoButton.gameObject);
		PlayQuestTutorial(TutorialBuilder.MINE_EMPLOYE_TUTORIAL_ID, TutorialBuilder.MINE_EMPLOYE_TUTORIAL_QUEST_ITEM_ID, new MineEmployeeTutorialPhases(0));
		Assert.Equal(MineState.Working, mine.State);
		Assert.Equal(0, managers.Amount); // the one that mine 1's contract dropped went to the mine
		MapPlay.Reset();
	}

	// Entering the airship fair (3103) makes its quest 3207 actual, which starts the air event tutorial: the town, the
	// workshops, the mines (133 works on its air route and shows its store), the hangar's window and the quest's info button.
	// The fair is then won with its steel, as only one event location runs at a time.
	[Fact]
	public void TheAirEventTutorialRunsToItsEndFromItsQuestInTheAirshipFair()
	{
		FinishTutorials();
		QuarterTests.Give(200);
		LocationTests.PlayEventLocation<UILocationVictoryWinterWindow>(Location.AIR_EVENT_ITEM_ID, new ItemPrice(100, 20), "UILocationVictoryWinterWindow", () =>
		{
			for (int frame = 0; frame < 30 * 60 && TutorialManager.Instance?.ActiveTutorial?.Id != TutorialBuilder.AIR_EVENT_TUTORIAL_ID; frame++, System.Threading.Thread.Sleep(5))
				UnityEngine.Engine.RunFrame(Game.FrameTime);
			Assert.Equal(Location.AIR_EVENT_ITEM_ID, GameManager.LocationItemId);
			DriveToEnd(TutorialManager.Instance.ActiveTutorial, new AirEventTutorialPhases());
			Assert.IsType<UIQuestWindow>(WindowsManager.Instance.ActiveWindow);
		});
	}
}

// Runs right after the boot (Game.Order), while the profile is the one a new player gets.
public class FirstTutorialTests
{
	[Fact]
	public void TheFirstTutorialRunsFromANewProfileToItsLastPhase()
	{
		Game.Boot();
		Tutorial tutorial = TutorialManager.Instance.ActiveTutorial;
		Assert.Equal(TutorialBuilder.FIRST_TUTORIAL_ID, tutorial?.Id);
		TutorialTests.DriveToEnd(tutorial, new FirstTutorialPhases(0), 400);
		Assert.True(TutorialManager.Instance.IsFirstTutorialCompleted());
		WindowsManager.Instance.CloseAllWindows();
		// its last order, sped up, waits at mine 1 for the player's tap, which collects it
		RouteLogic route = RouteManager.Instance.GetRoute(1);
		Assert.Equal(ContractState.WaitingForClose, route.ActiveContract.State);
		MapPlay.Click(MineManager.Instance.GetMine(11));
		Assert.Null(route.ActiveContract);
	}
}
