/*
 * Serializable save record of player progress. DataUtils stores it encrypted under GAME_DATA,
 * filling cars, editor blocks, slots, beaten bosses and news count, and leaving the tour, cup,
 * rental and stats fields empty.
 */
using RaceCentral.Azure.Models;
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerData
{
    public List<CarData> PurchasedCars = new List<CarData>();
    public float GameTime = 0;
    public string LastUsedCar;
    public ActiveTourData ActiveTourData;
    public ActiveCupData ActiveCupData;
    public List<TrackBlockData> TrackeditorBlocks = new List<TrackBlockData>();        

    public bool LeagueTrackPublish;

    public string CarRentedEventId;
    public int Wins = 0;
    public LocalStats PlayerStats;
    public int WinsInRow = 0;
    public List<TrackSlotData> TrackSlots = new List<TrackSlotData>();
    public List<int> BeatedBosses = new List<int>();
    public int LastNewsCount = 0;
}
