using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameIsSavedAndResumed()
	{
		Play.NewGame();
		string uid = Play.Player.uid;
		Assert.Equal(250, Play.Player.cash);
		Assert.Equal(1, Play.Player.level);
		Assert.Equal(3, Game.Instance.GetNumSheep());
		Assert.Equal(6, Game.Instance.GetBuildings().Count);

		Play.Restart();
		Assert.Equal(uid, Play.Player.uid);
		Assert.Equal(250, Play.Player.cash);
		Assert.Equal(3, Game.Instance.GetNumSheep());
	}
}
