using System.Linq;
using Drameren;
using Xunit;

public class ShopTests
{
	// Opens the shop on a section and clicks the buy button of the item's panel, as the player does.
	static void ClickBuy(ShopSection section, int itemId, string confirmButton = "m_ActionButton")
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context { m_ShopSection = section });
		var shop = QuarterTests.Active<UIShopWindow>();
		Game.Run(0.2f);
		shop.ItemPanels.Single(p => p.ItemData != null && p.ItemData.m_itemId == itemId).BuyButton.gameObject.SendMessage("OnClick");
		for (int i = 0; i < 10 && WindowsManager.Instance.ActiveWindow is UIShopWindow; i++) Game.Run(0.1f);
		if (WindowsManager.Instance.ActiveWindow is UIPurchaseConfirmWindow confirm)
		{
			confirm.transform.Find(confirmButton).gameObject.SendMessage("OnClick");
			Game.Run(0.5f);
		}
		WindowsManager.Instance.CloseAllWindows();
	}

	static int Amount(int itemId) { return InventoryManager.Instance.GetSlot(itemId).Amount; }

	static void SetMoney(int silver, int gold)
	{
		PlayerProfileManager p = PlayerProfileManager.Instance;
		p.SpendMoney(p.MoneyGame, p.MoneyReal);
		p.AddMoney(silver, gold);
	}

	[Theory]
	[InlineData(702, 100, 0, 99, 50)]
	[InlineData(602, 0, 5, 602, 1)]
	public void BuyingAnItemTakesItsPriceAndDepositsItACrateOpening(int itemId, int silverPrice, int goldPrice, int gotItemId, int gotAmount)
	{
		Game.Boot();
		SetMoney(1000, 10);
		int amount = Amount(gotItemId);
		ClickBuy(itemId == 702 ? ShopSection.Resources : ShopSection.Administrator, itemId);
		Assert.Equal(1000 - silverPrice, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(10 - goldPrice, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(amount + gotAmount, Amount(gotItemId));
	}

	[Fact]
	public void BuyingWithoutEnoughSilverIsRefusedAndNothingIsTaken()
	{
		Game.Boot();
		SetMoney(99, 0);
		int amount = Amount(99);
		ClickBuy(ShopSection.Resources, 702);
		Assert.Equal(99, PlayerProfileManager.Instance.MoneyGame);
		Assert.Equal(amount, Amount(99));
		SetMoney(1000, 10);
	}

	[Fact]
	public void AGoldPriceThePlayerLacksIsShownInTheLackColour()
	{
		TutorialTests.FinishTutorials();
		SetMoney(1000, 0);
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context { m_ShopSection = ShopSection.Administrator });
		var shop = QuarterTests.Active<UIShopWindow>();
		Game.Run(0.2f);
		UIShopItem item = shop.ItemPanels.Single(p => p.ItemData != null && p.ItemData.m_itemId == 602);
		Assert.Equal(UnityEngine.Color.red, item.GetComponentsInChildren<UIPricePanelItem>().Single().m_Color);
		WindowsManager.Instance.CloseAllWindows();
		SetMoney(1000, 10);
	}

	[Fact]
	public void AGoldPurchaseCancelledAtItsConfirmationTakesNothing()
	{
		Game.Boot();
		SetMoney(1000, 10);
		int amount = Amount(602);
		ClickBuy(ShopSection.Administrator, 602, "m_CancelButton");
		Assert.Equal(10, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(amount, Amount(602));
	}

	[Fact]
	public void TwoGoldPurchasesInARowEachTakeTheirGold()
	{
		TutorialTests.FinishTutorials();
		SetMoney(1000, 10);
		int amount = Amount(602);
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context { m_ShopSection = ShopSection.Administrator });
		Game.Run(1);
		var shop = QuarterTests.Active<UIShopWindow>();
		for (int i = 0; i < 2; i++)
		{
			shop.ItemPanels.Single(p => p.ItemData != null && p.ItemData.m_itemId == 602).BuyButton.gameObject.SendMessage("OnClick");
			Game.Run(0.5f);
			QuarterTests.Active<UIPurchaseConfirmWindow>().transform.Find("m_ActionButton").gameObject.SendMessage("OnClick");
			Game.Run(0.5f);
			Assert.Equal(new[] { "UIShopWindow" }, WindowsManager.Instance.GetAllWindowsNames());
		}
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(amount + 2, Amount(602));
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void ACrateWithAPreviewIsBoughtFromItsPreviewWindow()
	{
		TutorialTests.FinishTutorials();
		SetMoney(1000, 10);
		int engines = TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == 17);
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UIShopWindow", new UIShopWindow.Context { m_ShopSection = ShopSection.Special });
		Game.Run(1);
		var shop = QuarterTests.Active<UIShopWindow>();
		shop.ItemPanels.Single(p => p.ItemData != null && p.ItemData.m_itemId == 704).BuyButton.gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		var preview = QuarterTests.Active<UIBuyGoldTrainWindow>();
		preview.GetComponentInChildren<UIGoldTrainWindowBottomPanel>().m_BuyButton.gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		QuarterTests.Active<UIPurchaseConfirmWindow>().transform.Find("m_ActionButton").gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.Equal(0, PlayerProfileManager.Instance.MoneyReal);
		Assert.Equal(engines + 1, TransportManager.Instance.Engines.Count(e => e.ItemData.m_itemId == 17));
		WindowsManager.Instance.CloseAllWindows();
	}

	[Fact]
	public void ARealMoneyPurchaseThroughBillingStaysUnpaidAndGivesNothing()
	{
		Game.Boot();
		int gold = PlayerProfileManager.Instance.MoneyReal;
		bool completed = false;
		BillingManager.Instance.PurchaseCompleted += t => completed = true;
		BillingManager.Instance.AddPayment("gold_pack_1");
		Game.Run(5);
		Assert.False(completed);
		Assert.Equal(gold, PlayerProfileManager.Instance.MoneyReal);
	}

	[Fact]
	public void AResourceAPriceLacksIsBoughtForGoldInTheTinyShopAndThePurchaseGoesOn()
	{
		TutorialTests.FinishTutorials();
		QuarterTests.Give(0, 50);
		int wood = TransportTests.Amount(75), gold = PlayerProfileManager.Instance.MoneyReal;
		int went = 0;
		Assert.False(Tools.CheckWithdraw(new Pay { m_Items = new[] { new ItemPrice(75, wood + 30) } }, null, null, () => went++));
		Game.Run(1);
		QuarterTests.Active<UITinyShopWindow>().GetComponentInChildren<UITinyShopWindowItem>().transform.Find("BuyButton").gameObject.SendMessage("OnClick");
		Game.Run(1);
		Assert.Equal(1, went); // the purchase goes on once
		Assert.Equal(wood + 30, TransportTests.Amount(75));
		Assert.Equal(gold - 2, PlayerProfileManager.Instance.MoneyReal); // 30 wood, 20 for a gold
		WindowsManager.Instance.CloseAllWindows();
	}
}
