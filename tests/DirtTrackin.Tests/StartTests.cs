using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMainMenuWithTheVersionAndThePlayersName()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SignInAsGuest("Speedy");
        }
        using (var game = new GameRun(folder))
        {
            game.Wait(2);
            Assert.True(game.IsShown("HotLapsButton"));
            Assert.Equal("V" + DirtTrackinConstants.VersionNumber, game.Text("VersionText"));
            Assert.Equal("Speedy", game.Text("PlayerUsernameText"));
        }
    }
}
