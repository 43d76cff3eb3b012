using System;
using System.Diagnostics;
using System.Reflection;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;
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

        /// <summary>
        /// A returning player: the first launch registers and taps to the main menu; a second process on the same
        /// install and server logs in with the stored credentials (what MobileApp does behind the licence gate) and its
        /// "tap to continue" opens the main menu over the quest log the first launch saved.
        /// </summary>
        [Fact]
        public void ASecondLaunchOfTheInstallLogsInWithItsStoredCredentialsAndTapsToTheMainMenu()
        {
            bool second = Environment.GetEnvironmentVariable("GAME_INSTALL") != null;
            if (second)
            {
                Game.Started();
                Online.Until(() => GameManager.CurrentScene == RaceCentral.Enums.Scene.MenuScene && MobileApp.IsMobileAppConnected, 20, "menu and server probe");
                MethodInfo credentials = typeof(MobileApp).GetMethod("LoadCredentials", BindingFlags.Instance | BindingFlags.NonPublic);
                Action<Result<MobileAppUser>> loggedIn = (Action<Result<MobileAppUser>>)Delegate.CreateDelegate(typeof(Action<Result<MobileAppUser>>), MobileApp.Instance, "OnLoginCallback");
                typeof(MobileApp).GetMethod("Login", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MobileApp.Instance, new[] { credentials.Invoke(MobileApp.Instance, null), loggedIn });
            }
            else Online.LoggedIn();
            // The menu's loading, and the server's time that QuestManager asked for at the menu's load (the hub's clock).
            Online.Until(() => UnityEngine.Object.FindObjectOfType<StartManager>().IsReady && QuestManager.GlobalDateTimeNow != default(DateTime), 20, "the menu's loading and the server's time");
            UIManager.instance.ToggleGameStartingState();
            Assert.Equal(RaceCentral.Enums.Window.MainMenu, GameManager.CurrentWindow);
            if (second) return;

            ProcessStartInfo run = new ProcessStartInfo("dotnet", "test " + typeof(StartTests).Assembly.Location + " --filter FullyQualifiedName~" + nameof(ASecondLaunchOfTheInstallLogsInWithItsStoredCredentialsAndTapsToTheMainMenu)) { RedirectStandardOutput = true };
            run.Environment["GAME_INSTALL"] = Application.persistentDataPath;
            run.Environment["GAME_SERVER"] = MobileApp.CurrentServerAddress;
            using (Process process = Process.Start(run))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0 && output.Contains("Passed!"), output);
            }
        }
    }
}
