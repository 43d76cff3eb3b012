using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game for the whole test process, as a player's process runs it: a new install
    /// (its own PlayerPrefs folder) whose player has done the tutorials, as most jobs begin after them,
    /// started once from the SplashScene by the start.
    /// </summary>
    public static class Game
    {
        public static readonly List<string> Loaded = new List<string>();

        public static void Started()
        {
            if (Loaded.Count > 0) return;
            // GAME_INSTALL names an install that a run before this one left (a second launch).
            string dir = System.Environment.GetEnvironmentVariable("GAME_INSTALL") ?? Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            foreach (string key in new[] { "TUTORIAL_DONE", "TUTORIAL_TRACKEDITOR_DONE", "KEY_TUTORIAL_TOUR_PROGRESS_DONE", "KEY_TUTORIAL_GARAGE_DONE",
                "KEY_TUTORIAL_MYTRACKS_DONE", "KEY_A_TUTORIAL_TOUR_DONE", "KEY_B_TUTORIAL_TOUR_DONE", "KEY_C_TUTORIAL_TOUR_DONE" })
                PlayerPrefs.SetInt(key, 1);
            SceneManager.sceneLoaded += (s, m) => Loaded.Add(s.name);
            Start.Program.Boot();
        }
    }
}
