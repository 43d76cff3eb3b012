using System.Collections.Generic;

/// <summary>
/// The player levels at which each car class gets its next upgrade level, and the track editor its
/// next size. PlayerProgression counts the keys up to the player's level. The track editor grows
/// at the levels whose cap rewards a TrackSizeUpgrade.
/// </summary>
public static class ProgressionUnlocks
{
    public static Dictionary<int, int> StreetClassUnlocks = new Dictionary<int, int>();
    public static Dictionary<int, int> RallyClassUnlocks = new Dictionary<int, int>();
    public static Dictionary<int, int> RaceClassUnlocks = new Dictionary<int, int>();
    public static Dictionary<int, int> TrackeditorClassUnlocks = new Dictionary<int, int>();

    static readonly int[] StreetLevels = { 0, 4, 8, 12 };
    static readonly int[] RallyLevels = { 2, 6, 10, 14 };
    static readonly int[] RaceLevels = { 10, 15, 20, 25 };

    public static void InitUnlocks()
    {
        Fill(StreetClassUnlocks, StreetLevels);
        Fill(RallyClassUnlocks, RallyLevels);
        Fill(RaceClassUnlocks, RaceLevels);
        Fill(TrackeditorClassUnlocks, PlayerProgression.GetLevelsForType(LevelRewardType.TrackSizeUpgrade));
    }

    /// <summary>
    /// Maps each level to the class level reached there (1 for the first).
    /// </summary>
    static void Fill(Dictionary<int, int> unlocks, int[] levels)
    {
        unlocks.Clear();
        for (int i = 0; i < levels.Length; i++)
        {
            unlocks[levels[i]] = i + 1;
        }
    }
}
