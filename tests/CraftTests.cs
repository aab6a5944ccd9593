using System.Linq;
using Drameren;
using Xunit;

public class CraftTests
{
	static int Amount(int itemId) { return TransportTests.Amount(itemId); }

	static void TakeAll(int itemId)
	{
		Tools.Withdraw(new Pay { m_Items = new[] { new ItemPrice(itemId, Amount(itemId)) } }, GameTransactionContextType.Unknown, 0);
	}

	[Fact]
	public void CraftingARecipeInTheCraftWindowTakesItsIngredientsAndGivesItsProduct()
	{
		TutorialTests.FinishTutorials();
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(30, 0, new ItemPrice(76, 5), new ItemPrice(99, 5));
		int crystal = Amount(76), coal = Amount(99), part = Amount(3001);

		TransportTests.ClickCraft(UICraftWindow.WindowSection.Recipe, 3101);
		Assert.Equal(10, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(crystal - 5, Amount(76));
		Assert.Equal(coal - 5, Amount(99));
		Assert.Equal(part + 1, Amount(3001));
	}

	[Fact]
	public void ARecipeMissingAnIngredientIsRefusedAndTakesNothing()
	{
		TutorialTests.FinishTutorials();
		TakeAll(3001);
		QuarterTests.Give(100, 0, new ItemPrice(76, 10), new ItemPrice(3001, 1));
		int silver = PlayerProfileManager.Instance.MoneyGame, crystal = Amount(76), product = Amount(3002);

		Assert.Null(GameManager.Instance.CraftController.CraftRecipe(PrefabData<ItemManager>.Instance.GetItem(3102) as RecipeItem, 1));
		Assert.Equal(silver, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(crystal, Amount(76));
		Assert.Equal(1, Amount(3001));
		Assert.Equal(product, Amount(3002));
	}

	[Fact]
	public void AssemblingAnEngineInTheCraftWindowUsesItsPartsAndPutsItInTheDepot()
	{
		TutorialTests.FinishTutorials();
		TakeAll(3001);
		TakeAll(3002);
		QuarterTests.TakeAllMoney();
		QuarterTests.Give(200, 0, new ItemPrice(3001, 2), new ItemPrice(3002, 1));
		int engines = TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == 17);

		TransportTests.ClickCraft(UICraftWindow.WindowSection.Train, 17);
		Assert.Equal(engines + 1, TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == 17));
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(0, Amount(3001));
		Assert.Equal(0, Amount(3002));
		Assert.Equal(0, Amount(17));
	}

	[Fact]
	public void DismantlingAnEngineGivesItsPartsButTheLastWorkingTrainEngineStays()
	{
		TransportEngine engine = TransportTests.NewEngine(16);
		TransportTests.NewEngine(16);
		TransportCraftController craft = TransportManager.Instance.CraftController;
		int part = Amount(3001);

		// the engine window's dismantle section, its button and the confirmation's yes, as the player does
		QuarterTests.Open<UIEngineWindow>(new UIEngineWindow.ContextData { m_Data = engine, m_FocusWindowSection = UIEngineWindow.WindowSection.Dismantle })
			.DismantleSectionContent.DismantleButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.IsType<UIActionWindow>(WindowsManager.Instance.ActiveWindow).GetComponentsInChildren<UIBaseButton>().Single(b => b.name == "ActionButton").gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.IsType<UIDismantleWindow>(WindowsManager.Instance.ActiveWindow);
		WindowsManager.Instance.CloseAllWindows();
		Assert.DoesNotContain(engine, TransportManager.Instance.Engines);
		Assert.Equal(part + 1, Amount(3001));

		TransportEngine last = TransportTests.NewEngine(16);
		var others = TransportManager.Instance.GetTrainTransport().Where(e => e != last && !e.Broken).ToList();
		others.ForEach(e => e.Break());
		Assert.Null(craft.DismantleEngine(last));
		Assert.Contains(last, TransportManager.Instance.Engines);
		others.ForEach(e => { e.StartRepairing(true); e.RapidFinishRepairing(true); });
	}
}
