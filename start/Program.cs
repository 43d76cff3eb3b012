// The start: the host's part of the engine. It loads the SplashScene through the game's own
// GameManager, builds each scene's objects when the scene loads, and runs frames for the given seconds,
// printing the game's log and the popups it shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        static readonly HashSet<Popup> shown = new HashSet<Popup>();

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 8f;
            Run(seconds);
            return 0;
        }

        /// <summary>Starts the game from the SplashScene and runs frames; realtime false runs them as fast as they go.</summary>
        public static void Run(float seconds, bool realtime = true)
        {
            Boot();
            Engine.Run(seconds, () => { PrintPopups(); return false; }, realtime);
        }

        /// <summary>Sets up the engine, points the game at its server and asks the game to load its first scene.</summary>
        public static void Boot()
        {
            Engine.Reset();
            Engine.SceneBuilder = Scenes.Build;
            Engine.BlankFiller = SceneContent.FillLater;
            SceneManager.sceneLoaded -= PrintLoaded;
            SceneManager.sceneLoaded += PrintLoaded;
            Bellaria.Azure.MobileApp.SetActualServerAddress = ServerAddress();
            GameManager.LoadScene("SplashScene", false);
        }

        /// <summary>
        /// The setting GAME_SERVER names the game server (e.g. http://127.0.0.1:5080/); without it the
        /// server's stand-in runs in this process on a free port of this machine.
        /// </summary>
        public static string ServerAddress()
        {
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (!string.IsNullOrEmpty(setting)) return setting.TrimEnd('/') + "/";
            if (server == null) server = global::Server.Program.Start("http://127.0.0.1:0");
            return global::Server.Program.Address(server);
        }

        static Microsoft.AspNetCore.Builder.WebApplication server;

        static void PrintLoaded(Scene scene, LoadSceneMode mode)
        {
            Console.WriteLine("[start] scene loaded: " + scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        }

        static void PrintPopups()
        {
            shown.RemoveWhere(p => !p || !p.gameObject.activeInHierarchy);
            foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
                if (shown.Add(popup)) Console.WriteLine("[popup] " + popup.TextField.text);
        }
    }
}
