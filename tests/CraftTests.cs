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
		QuarterTests.Active<UIActionWindow>().GetComponentsInChildren<UIBaseButton>().Single(b => b.name == "ActionButton").gameObject.SendMessage("OnClick");
		Game.Run(1);
		QuarterTests.Active<UIDismantleWindow>();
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

	// A crate that shows its contents (a reward's or a purchase's) opens in its window when it arrives.
	[Fact]
	public void ACrateThatShowsItsContentsOpensInItsWindowAndItsRewardsAreCollected()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		int part = Amount(3001);
		QuarterTests.Give(0, 0, new ItemPrice(701, 1));
		var window = QuarterTests.Active<UICrateOpenWindow>();
		Assert.Equal(0, Amount(701));
		Assert.True(Amount(3001) >= part + 2);
		Assert.Equal("Parts crate", window.transform.Find("Caption").GetComponent<UILabel>().text);
		Assert.Equal(LocMan.GetStr("item_name3001"), window.GetComponentsInChildren<UIItemView>()[0].transform.Find("Name").GetComponent<UILabel>().text);

		window.LocateWidget("OPEN").SendMessage("OnClick");
		Game.Run(1.5f);
		Assert.True(window.LocateWidget("COLLECT").activeSelf);
		QuarterTests.ClickToClose(window, window.LocateWidget("COLLECT"));
	}

	// The lab's info button in a zone's quarter list, as the city screen's building window shows it.
	[Fact]
	public void TheLabsInfoInTheBuildingWindowShowsWhatItMakesAndCloses()
	{
		TutorialTests.FinishTutorials();
		var building = QuarterTests.Open<UIBuildingWindow>(new UIBuildingWindow.ContextData { m_CityId = CityScreenManager.Instance.GetCity(1001).CityLogic.Id, m_BuildingZoneItemId = 1102 });
		building.ListItems.Single(i => i.Quarter.m_id == 110).InfoButton.gameObject.SendMessage("OnClick");
		var lab = QuarterTests.Active<UILabInfoWindow>();
		System.Func<string, string> label = name => lab.transform.Find(name).GetComponent<UILabel>().text;
		Assert.Equal("+5", label("AmountBig"));
		Assert.Equal("+2", label("AmountSmall"));
		Assert.Equal("/ 1" + LocMan.m_Time.m_Hour, label("TimeSmall"));
		Assert.False(lab.transform.Find("Bottom").gameObject.activeSelf);

		QuarterTests.ClickToClose(lab, lab.transform.Find("CloseButton").gameObject);
		WindowsManager.Instance.CloseAllWindows();
	}
}
