using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsInitThenMenuThroughTheGamesOwnCode()
        {
            Fresh.Install();
            List<string> loaded = new List<string>();
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> record = (s, m) => loaded.Add(s.name);
            SceneManager.sceneLoaded += record;
            try { Start.Program.Run(5f, false); }
            finally { SceneManager.sceneLoaded -= record; }

            Assert.Equal(new[] { "SplashScene", "InitScene", "MenuScene" }, loaded);
            Assert.True(InitScene.Initialized);
            Assert.Equal(RaceCentral.Enums.Scene.MenuScene, GameManager.CurrentScene);
        }
    }
}
