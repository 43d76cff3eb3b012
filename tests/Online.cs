using System;
using System.Reflection;
using Bellaria.Azure;
using UnityEngine;

namespace Tests
{
    public static class Online
    {
        /// <summary>The new player's currencies, as the first login received them.</summary>
        public static int CoinsAtLogin, TicketsAtLogin;

        /// <summary>
        /// The game's run, registered and logged in through the game's own code, with its mailbox loaded.
        /// </summary>
        public static void LoggedIn()
        {
            if (MobileApp.IsLoggedIn) return;
            Game.Started();
            Until(() => GameManager.CurrentScene == RaceCentral.Enums.Scene.MenuScene && MobileApp.IsMobileAppConnected, 20, "menu and server probe");
            // Behind the licence gate: the licence stand-in refuses, so the game never registers on its own; the
            // test calls MobileApp's own Register, whose reply logs in through the game's code.
            typeof(MobileApp).GetMethod("Register", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MobileApp.Instance, new object[] { null });
            Until(() => RaceCentralClient.CurrentPlayer != null && GameManager.instance.Mailbox != null, 30, "login and mailbox");
            CoinsAtLogin = RaceCentralClient.CurrentPlayer.Coins;
            TicketsAtLogin = RaceCentralClient.CurrentPlayer.Tickets;
        }

        /// <summary>Logged in, in the MenuScene: loads it as the game does when a job left another scene.</summary>
        public static void InMenu()
        {
            LoggedIn();
            if (GameManager.CurrentScene == RaceCentral.Enums.Scene.MenuScene) return;
            GameManager.LoadScene(RaceCentral.Enums.Scene.MenuScene);
            Until(() => GameManager.CurrentScene == RaceCentral.Enums.Scene.MenuScene && UIManager.instance != null, 10, "the MenuScene");
            Engine.Run(1);
        }

        /// <summary>Runs frames until the condition holds, failing the test after the given seconds.</summary>
        public static void Until(Func<bool> condition, float seconds, string what)
        {
            if (!Engine.Run(seconds, condition)) throw new Xunit.Sdk.XunitException("timed out waiting for " + what);
        }
    }
}
