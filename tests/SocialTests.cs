using Xunit;

public class SocialTests
{
	[Fact]
	public void FacebookStaysSignedOutAfterLogInWithNoProfileOrFriends()
	{
		Game.Boot();
		FacebookManager facebook = FacebookManager.Instance;
		facebook.LogIn();
		TwitterManager.Instance.RequestAccess();
		GooglePlayServicePlayer player = new GooglePlayServicePlayer();
		GooglePlayServicesManager.Instance.GetPlayer("someone", p => player = p);
		Game.Run(1);
		Assert.Null(player);
		Assert.False(facebook.Online);
		Assert.Null(facebook.Profile);
		Assert.Empty(facebook.Friends);
	}

	[Fact]
	public void AStorePurchaseTheServerRefusesCompletesAsInvalid()
	{
		Game.Boot();
		var command = ServerTests.Send(new ValidateTransactionCommand(new BillingTransaction()));
		Assert.Equal(ServerCommandState.Completed, command.State);
		Assert.Equal(TransactionValidationResult.Invalid, command.Result);
	}

	[Fact]
	public void GiftsToFriendsNeedASignInAndTheFriendsWindowStillOpensAndCloses()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		GiftManager gifts = GiftManager.Instance;
		int sent = gifts.TodayOutcomeGiftReceivers.Count;
		gifts.SendGiftRequest();
		Game.Run(0.5f);
		Assert.Equal(sent, gifts.TodayOutcomeGiftReceivers.Count);
		Assert.IsNotType<UISelectFriendsWindow>(WindowsManager.Instance.ActiveWindow);
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.OpenWindow("UISelectFriendsWindow", new UISelectFriendsWindow.ContextData { m_FacebookUsers = FacebookManager.Instance.Friends, m_UnavailableFacebookUserIds = new System.Collections.Generic.List<string>() });
		for (int i = 0; i < 60 && !(WindowsManager.Instance.ActiveWindow is UISelectFriendsWindow); i++) Game.Run(0.1f);
		UIBaseWindow window = WindowsManager.Instance.ActiveWindow;
		Assert.IsType<UISelectFriendsWindow>(window);
		window.transform.Find("CloseButton").gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		Assert.DoesNotContain("UISelectFriendsWindow", WindowsManager.Instance.GetAllWindowsNames());
	}
}
