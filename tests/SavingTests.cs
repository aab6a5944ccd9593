using Drameren;
using Xunit;

public class SavingTests
{
	[Fact]
	public void TheProfileStoredOnPauseIsWhatTheNextStartRestores()
	{
		TutorialTests.FinishTutorials();
		PlayerProfileManager profile = PlayerProfileManager.Instance;
		Tools.Deposit(new Pay { m_Items = new[] { new ItemPrice(1200, 3) } }, GameTransactionContextType.quest);
		profile.AddMoney(123, 0);
		int silver = profile.MoneyGame, things = InventoryManager.Instance.GetSlot(1200).Amount, level = profile.PlayerLevel;
		UnityEngine.Engine.SendApplicationPause(true);
		UnityEngine.Engine.SendApplicationPause(false);
		profile.SpendMoney(100, 0);
		InventoryManager.Instance.GetSlot(1200).RemoveItems(1);
		Game.Manager.StorageController.Restore();
		Assert.Equal(silver, profile.MoneyGame);
		Assert.Equal(things, InventoryManager.Instance.GetSlot(1200).Amount);
		Assert.Equal(level, profile.PlayerLevel);
	}

	[Fact]
	public void NothingIsStoredWhileATutorialRunsAndItsEndStores()
	{
		TutorialTests.FinishTutorials();
		PlayerProfileManager profile = PlayerProfileManager.Instance;
		string file = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "gameData.json");
		Assert.True(TutorialManager.Instance.StartTutorial(TutorialBuilder.FIRST_TUTORIAL_ID));
		string stored = System.IO.File.ReadAllText(file);
		profile.AddMoney(77, 0);
		UnityEngine.Engine.SendApplicationPause(true);
		UnityEngine.Engine.SendApplicationPause(false);
		Assert.Equal(stored, System.IO.File.ReadAllText(file));
		int silver = profile.MoneyGame;
		TutorialTests.FinishTutorials();
		profile.SpendMoney(77, 0);
		Game.Manager.StorageController.Restore();
		Assert.Equal(silver, profile.MoneyGame);
	}
}
