using System.Collections.Generic;
using System.Linq;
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
		MapPlay.Mine(11, MineState.WaitingForBuilding); // group 1's mine, not built
		WindowsManager.Instance.CloseAllWindows();
		Game.Run(1);
		var tutorial = new Tutorial(1, new TutorialPhase[] { new PhaseClickMapMine(1) });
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
}
