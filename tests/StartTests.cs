using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsInitThenMenuThroughTheGamesOwnCode()
        {
            Game.Started();
            Online.Until(() => Game.Loaded.Contains("MenuScene"), 10, "the MenuScene");

            Assert.Equal(new[] { "SplashScene", "InitScene", "MenuScene" }, Game.Loaded.GetRange(0, 3));
            Assert.True(InitScene.Initialized);
        }
    }
}
