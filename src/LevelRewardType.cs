using System;

/// <summary>
/// Reward kinds as bit flags, so a level cap can carry several at once.
/// </summary>
[Flags]
public enum LevelRewardType
{
    None = 0,
    Car = 1,
    Money = 2,
    TrackTheme = 4,
    TrackBlock = 8,
    TrackSizeUpgrade = 16,
    Tickets = 32
}
