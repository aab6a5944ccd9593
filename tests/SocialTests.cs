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
		UIBaseWindow window = QuarterTests.Active<UISelectFriendsWindow>();
		window.transform.Find("CloseButton").gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		Assert.DoesNotContain("UISelectFriendsWindow", WindowsManager.Instance.GetAllWindowsNames());
	}

	// The rating window as the game queues it when the server asks for feedback: few stars lead to the comment window.
	[Fact]
	public void TheRatingWindowSendsFewStarsOnToTheCommentWindowWhichSendsTheFeedback()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		WindowsManager.Instance.EnqueueWindow("UIRateGameWindow");
		var rate = QuarterTests.Active<UIRateGameWindow>();
		Assert.Equal(LocMan.GetStr("item_name381"), rate.transform.Find("CharacterName").GetComponent<UILabel>().text);
		Assert.False(rate.transform.Find("RateButton").gameObject.activeSelf);
		rate.transform.Find("Stars/Star2").gameObject.SendMessage("OnClick");
		Assert.True(rate.transform.Find("Stars/Star1").GetComponent<UICheckbox>().isChecked);
		Assert.False(rate.transform.Find("Stars/Star3").GetComponent<UICheckbox>().isChecked);
		rate.transform.Find("RateButton").gameObject.SendMessage("OnClick");

		var comment = QuarterTests.Active<UICommentGameWindow>();
		comment.transform.Find("Container/Input").gameObject.SendMessage("OnInput", "Too slow");
		QuarterTests.ClickToClose(comment, comment.transform.Find("Container/CommentButton").gameObject);
	}

	// Another player's profile as a reputation event's info button opens it: the header at once, the rest once the server sends it.
	[Fact]
	public void AnotherPlayersProfileShowsTheirNameAndWaitsForTheServer()
	{
		TutorialTests.FinishTutorials();
		var profile = new RemotePlayerProfile("Rival", string.Empty, SocialNetworkType.None);
		profile.SyncWithMiniProfile("rival-id");
		var window = QuarterTests.Open<UIPlayerProfileWindow>(profile);
		Assert.Equal("Rival", window.m_Header.m_PlayerNameLabel.text);
		Assert.True(window.m_LoadingPanel.activeSelf);
		Assert.False(window.m_ButtonsGrid.activeSelf);
		QuarterTests.ClickToClose(window, window.m_CloseButton.gameObject);
	}

	// The choice between the device's profile and the server's, as the sync manager queues it; keeping the device's closes it.
	[Fact]
	public void TheProfileChoiceShowsBothProfilesAndKeepingTheDevicesOneClosesIt()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		var server = new PlayerProfileMetadata { UserId = "other", Experience = 0, Silver = 5, Gold = 1 };
		WindowsManager.Instance.EnqueueWindow("UIProfileSyncWindow", new UIProfileSyncWindow.ContextData { m_ServerProfile = server });
		var window = QuarterTests.Active<UIProfileSyncWindow>();
		Assert.Equal(PlayerProfileManager.Instance.PlayerLevel.ToString(), window.m_LocalProfileView.m_LevelLabel.text);
		Assert.Equal("0", window.m_ServerProfileView.m_ExpLabel.text.Split('/')[0]);
		QuarterTests.ClickToClose(window, window.m_SelectLocalButton.gameObject);
	}

	// The mine administrators' call to friends, as the mine admin window opens it for a signed-in player with friends.
	[Fact]
	public void TheCallFriendsWindowListsNoOneWithoutFriendsAndItsCallButtonCloses()
	{
		TutorialTests.FinishTutorials();
		var window = QuarterTests.Open<UICallFriendsWindow>(new UICallFriendsWindow.Context { m_mineId = 11 });
		Assert.Equal(0, window.transform.Find("Grid").childCount);
		QuarterTests.ClickToClose(window, window.transform.Find("CallButton").gameObject);
	}
}
