using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// Ends the tutorials that are running (the game's skip: Discard), so that a test sees the game's usual rules.
	internal static void FinishTutorials()
	{
		Game.Boot();
		for (int i = 0; i < 100 && TutorialManager.Instance.ActiveTutorial != null; i++)
		{
			TutorialManager.Instance.ActiveTutorial.Discard();
			Game.Run(0.2f);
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
		WindowsManager.Instance.CloseAllWindows();
		Game.Run(1);
		var tutorial = new Tutorial(1, new TutorialPhase[] { new PhaseClickMapMine(1) });
		tutorial.Start();
		Game.Run(1);
		UITutorialButton button = GUIManager.Instance.TutorialButton.GetComponentsInChildren<UITutorialButton>().Single(b => b.gameObject.activeSelf);
		button.gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.Equal(TutorialState.Finished, tutorial.State);
		Assert.NotNull(WindowsManager.Instance.ActiveWindow);
		WindowsManager.Instance.CloseAllWindows();
	}
}
