using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh install: its own empty PlayerPrefs folder.</summary>
    public static class Fresh
    {
        public static void Install()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
        }
    }
}
