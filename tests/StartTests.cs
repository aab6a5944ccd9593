using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameStartsFromThePreloaderWithItsManagersAndMap()
	{
		GameManager game = Game.Manager;

		Assert.True(game.IsInitialized);
		Assert.NotNull(PlayerProfileManager.Instance);
		Assert.NotEmpty(MineManager.Instance.Mines);
	}
}

// Runs before any other test class (Game.Order): the game is not loaded yet.
public class PreloaderTests
{
	[Fact]
	public void WhenTheContentListCannotBeHadThePreloaderWaitsAndATapRetriesOnceTheServerAnswers()
	{
		Game.Load();
		Game.Server.Dispose(); // nothing answers at the server's address
		System.Func<string> label = () => UnityEngine.Object.FindObjectOfType<Preloader>()?.m_LoadingLabel.GetComponent<UnityEngine.TextMesh>().text;
		for (int frame = 0; frame < 300 && label() != LocMan.GetConstantStr("DOWNLOAD_ERROR"); frame++) Game.Frame();
		Assert.Equal(LocMan.GetConstantStr("DOWNLOAD_ERROR"), label());
		for (int frame = 0; frame < 30; frame++) Game.Frame();
		Assert.Null(GameManager.Instance);

		Game.Server = Scenes.StartServer();
		UnityEngine.Engine.Touching = true;
		Game.Frame();
		UnityEngine.Engine.Touching = false;
		Game.Boot();
		Assert.True(GameManager.Instance.IsInitialized);
	}
}
