using System.Linq;
using Drameren;
using Xunit;

public class QuestTests
{
	// A fresh copy of the game's quest, its tasks built and activated the way QuestManager does it.
	static Quest ActivateCopy(int questItemId)
	{
		var quest = new Quest(PrefabData<ItemManager>.Instance.GetItem(questItemId) as QuestItem);
		quest.Restore(null);
		quest.Activate();
		return quest;
	}

	static void SetGold(int gold)
	{
		PlayerProfileManager p = PlayerProfileManager.Instance;
		if (p.MoneyReal > gold) p.SpendMoney(0, p.MoneyReal - gold);
		else p.AddMoney(0, gold - p.MoneyReal);
	}

	[Fact]
	public void AnActualQuestWhoseTasksAreDoneIsRewardedClosedAndOpensItsChildren()
	{
		TutorialTests.FinishTutorials();
		// the plot's first quest not closed yet: 408 in a new game, its child 3680 once the first tutorial has closed 408
		Quest quest = new[] { 408, 3680 }.Select(QuestManager.Instance.GetQuest).First(q => q.State != QuestState.Closed);
		Quest child = QuestManager.Instance.GetQuest(quest.ItemData.m_itemId == 408 ? 3680 : 3685);
		{
			Assert.Contains(quest, QuestManager.Instance.ActualQuests);
			Assert.DoesNotContain(child, QuestManager.Instance.ActualQuests);
			foreach (QuestTask task in quest.Tasks) task.RapidComplete();
			Assert.Equal(QuestState.Completed, quest.State);
			int silver = PlayerProfileManager.Instance.MoneyGame, experience = PlayerProfileManager.Instance.Experience;
			// its shield on the left HUD (a tutorial quest's) or its item in the quest panel opens the finish window, whose button takes it
			for (int i = 0; i < 10; i++, Game.Run(0.2f)) WindowsManager.Instance.CloseAllWindows();
			UIHUDShieldView shield = GUIManager.Instance.LeftHud.ShieldPanel.GetView(quest);
			(shield != null ? shield.m_button.gameObject : UnityEngine.Object.FindObjectsOfType<UIQuestItem>().First(i => i.Quest == quest).MainButton.gameObject).SendMessage("OnClick");
			UIQuestFinishWindow finish = QuarterTests.Active<UIQuestFinishWindow>();
			Assert.Same(quest, finish.m_quest);
			Assert.Equal(2 + quest.ItemData.m_RewardItems.Length, finish.GetComponentsInChildren<UIQuestRewardPanel>().Length); // its silver, experience and items
			Assert.Equal(QuestState.Completed, quest.State);
			QuarterTests.ClickToClose(finish, finish.DefaultButton.gameObject);
			Assert.Equal(QuestState.Closed, quest.State);
			Assert.Equal(silver + quest.ItemData.m_RewardGameMoney, PlayerProfileManager.Instance.MoneyGame);
			Assert.Equal(experience + quest.ItemData.m_RewardExperience, PlayerProfileManager.Instance.Experience);
			var stored = new System.Collections.Generic.Dictionary<string, object>();
			QuestManager.Instance.Store(stored);
			Assert.Equal(1, stored.GetData("quests").GetData(quest.ItemData.m_itemId.ToString())["closed"]);
		}
		Game.Run(1.5f);
		Assert.DoesNotContain(quest, QuestManager.Instance.ActualQuests);
		Assert.Contains(child, QuestManager.Instance.ActualQuests);
		Assert.DoesNotContain(QuestManager.Instance.GetQuest(491), QuestManager.Instance.ActualQuests);
		TutorialTests.FinishTutorials();
		// an active quest's item in the quest panel opens its window (once the dialogs its start shows are closed)
		for (int i = 0; i < 10; i++, Game.Run(0.2f)) WindowsManager.Instance.CloseAllWindows();
		UIQuestItem item = UnityEngine.Object.FindObjectsOfType<UIQuestItem>().First(i => i.Quest != null && i.Quest.State == QuestState.Active);
		item.MainButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.Same(item.Quest, QuarterTests.Active<UIQuestWindow>().Quest);
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void AGetItemTaskCountsTheItemWhenItReachesTheInventory()
	{
		TutorialTests.FinishTutorials();
		InventorySlot slot = InventoryManager.Instance.GetSlot(1200);
		slot.RemoveItems(slot.Amount);
		Quest quest = ActivateCopy(491);
		QuestTask task = quest.Tasks.Single();
		Assert.Equal(QuestTaskState.Active, task.State);
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(1200, 1) } }, GameTransactionContextType.quest);
		Assert.Equal(QuestTaskState.Completed, task.State);
		Assert.Equal(QuestState.Completed, quest.State);
	}

	[Fact]
	public void AcceleratingATaskTakesItsGoldAndIsRefusedWithoutGold()
	{
		TutorialTests.FinishTutorials();
		int gold = PlayerProfileManager.Instance.MoneyReal;
		Quest quest = ActivateCopy(3680);
		QuestTask task = quest.Tasks.Single();
		SetGold(0);
		task.RapidComplete();
		Game.Run(0.2f);
		WindowsManager.Instance.CloseAllWindows();
		Assert.Equal(0, task.Value);
		Assert.Equal(QuestState.Active, quest.State);
		SetGold(5);
		UIQuestWindow window = QuarterTests.Open<UIQuestWindow>(quest); // as its item in the quest panel opens it
		window.TaskPanels.First(p => p.Task == task).RapidCompleteButton.gameObject.SendMessage("OnClick");
		Game.Run(0.2f);
		Assert.Equal(4, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(task.TargetValue, task.Value);
		Assert.Equal(QuestState.Completed, quest.State);
		SetGold(gold);
	}

	// A dialog quest's window, opened as GUIManager opens it when the quest activates, closes the quest and gives what
	// its data holds.
	[Fact]
	public void ADialogQuestsWindowClosesItsQuestAndGivesWhatItsDataHolds()
	{
		TutorialTests.FinishTutorials();
		Quest quest = ActivateCopy(5301);
		Assert.Equal(QuestCategory.Dialog, quest.ItemData.m_Category);
		int silver = PlayerProfileManager.Instance.MoneyGame, experience = PlayerProfileManager.Instance.Experience;
		UIDialogWindow window = QuarterTests.Open<UIDialogWindow>(quest);
		Game.Run(2);
		window.m_skipButton.gameObject.SendMessage("OnClick");
		Game.Run(3);
		Assert.DoesNotContain(window.name, WindowsManager.Instance.GetAllWindowsNames());
		Assert.Equal(QuestState.Closed, quest.State);
		Assert.Equal(silver + quest.ItemData.m_RewardGameMoney, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(experience + quest.ItemData.m_RewardExperience, PlayerProfileManager.Instance.Experience);
	}
}
