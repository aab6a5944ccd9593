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
