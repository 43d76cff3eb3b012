using System;
using System.Collections.Generic;

/// <summary>
/// Statistics kept on the device only.
/// </summary>
[Serializable]
public class LocalStats
{
    /// <summary>
    /// The latest event placings, newest first, at most 10.
    /// </summary>
    public List<EventStat> EventHistory = new List<EventStat>();
    public int bestWinningStreak;
    public int createdTracks;
    public int questsCompleted;
    public int totalEarnings;
    public int totalCostOfUpgrades;
    public int totalCostOfBoughtCars;
    public int moneyEarnedFromTracks;
    public float totalDistance;
    public float driftDistance;
    public float totalPlayTime;
}

[Serializable]
public class EventStat
{
    public DateTime Eventdate;
    public int Position;
}
