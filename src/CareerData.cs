/*
 * Serializable career progress: active tour and cup, rented-car event, stats, win counts, bundle
 * start and last login bonus times.
 */
using System;

[Serializable]
public class CareerData
{
    public ActiveTourData ActiveTourData;
    public ActiveCupData ActiveCupData;

    public string CarRentedEventId;
    public LocalStats PlayerStats;
    public int Wins;
    public int WinsInRow;
    public DateTime BundleStartDateTime;
    public DateTime LastLoginBonus;
}
