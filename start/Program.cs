// The start: the host's part of the engine. It loads the SplashScene through the game's own
// GameManager, builds each scene's objects when the scene loads, and runs frames for the given seconds.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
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
            Engine.Run(seconds, null, realtime);
        }

        /// <summary>Sets up the engine and asks the game to load its first scene.</summary>
        public static void Boot()
        {
            Engine.Reset();
            Engine.SceneBuilder = Scenes.Build;
            SceneManager.sceneLoaded -= PrintLoaded;
            SceneManager.sceneLoaded += PrintLoaded;
            GameManager.LoadScene("SplashScene", false);
        }

        static void PrintLoaded(Scene scene, LoadSceneMode mode)
        {
            Console.WriteLine("[start] scene loaded: " + scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        }
    }
}
