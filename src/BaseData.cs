/*
 * Builds a new player's starting profile: one default car, one bought track slot and a fixed table
 * of track editor blocks. The constructor fills these lists in order. If a PlayerData is passed,
 * that object is given the same car and block list references, so later changes made through
 * either object are seen by both. GameTime starts at zero and ActiveTourData is left null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This class contains the basic data profile
/// </summary>
public class BaseData
{
    public float GameTime;

    public string LastUsedCar;

    public List<CarData> PurchasedCars;

    public List<TrackBlockData> TrackeditorBlocks;

    public List<TrackSlotData> TrackSlots;

    public ActiveTourData ActiveTourData;

    public BaseData(PlayerData playerdata = null)
    {
        GameTime = 0;
        PurchasedCars = new List<CarData>();
        // The default car is added before LastUsedCar is set, and both use DEFAULTCAR, so at start
        // the last used code names a car that is in the list.
        PurchasedCars.Add(GetDefaultCar());
        LastUsedCar = RaceCentral.Enums.DEFAULTCAR;

        TrackeditorBlocks = new List<TrackBlockData>();
        TrackSlots = new List<TrackSlotData>();
        // Slot 0 starts already bought and not premium, so a new profile begins with one owned
        // slot.
        TrackSlots.Add(new TrackSlotData() { Slot = 0, Premium = false, Bought = true });

        // Must run after TrackeditorBlocks is created, since every setBlock call appends to that
        // list.
        SetDefaultTrackBlocks();

        // With no PlayerData the profile lives only in this object; TrackSlots is not handed over
        // in either case.
        if (playerdata != null)
        {
            playerdata.PurchasedCars = PurchasedCars;
            playerdata.TrackeditorBlocks = TrackeditorBlocks;
        }
    }

    /// <summary>
    /// Appends one block entry without checking for an existing Code and Type pair, so calling it
    /// twice for the same pair gives two entries.
    /// </summary>
    void setBlock(int paramCode, int paramType, int paramOwn)
    {
        TrackBlockData blockData = new TrackBlockData();

        blockData.Code = paramCode;
        blockData.Type = paramType;
        blockData.Own = paramOwn;

        TrackeditorBlocks.Add(blockData);
    }

    /// <summary>
    /// Returns a new car on each call with code DEFAULTCAR, skin "0", all three upgrades and
    /// HatIndex at 0, and OwnSkins holding only skin 0, so a caller can change it without affecting
    /// another profile's car.
    /// </summary>
    public CarData GetDefaultCar()
    {
        CarData defaultCar = new CarData();
        defaultCar.Code = RaceCentral.Enums.DEFAULTCAR;
        defaultCar.Skin = "0";
        defaultCar.GripUpgrade = 0;
        defaultCar.TopSpeedUpgrade = 0;
        defaultCar.TurnSpeedUpgrade = 0;
        defaultCar.HatIndex = 0;
        defaultCar.OwnSkins = new List<int>();
        defaultCar.OwnSkins.Add(0);


        return defaultCar;
    }

    /// <summary>
    /// Adds 113 entries grouped by Type: 23 each for types 0 and 1 (codes 0 to 22), 22 for type 3
    /// (codes 0 to 21), 17 for type 4 and 28 for type 2 (codes 0 to 28 except 24). No Code and Type
    /// pair repeats, and the list order follows the order of the calls below.
    /// </summary>
    void SetDefaultTrackBlocks()
    {
        // Codes 0 to 3 get Own 20000 in types 0, 1, 3 and 4, and code 18 gets 10000 in those
        // types; every other entry, including all of type 2, gets 1.
        setBlock(0, 0, 20000);
        setBlock(1, 0, 20000);
        setBlock(2, 0, 20000);
        setBlock(3, 0, 20000);

        setBlock(4, 0, 1);
        setBlock(5, 0, 1);
        setBlock(6, 0, 1);
        setBlock(7, 0, 1);
        setBlock(8, 0, 1);
        setBlock(9, 0, 1);

        setBlock(10, 0, 1);
        setBlock(11, 0, 1);
        setBlock(12, 0, 1);
        setBlock(13, 0, 1);
        setBlock(14, 0, 1);
        setBlock(15, 0, 1);

        setBlock(16, 0, 1);
        setBlock(17, 0, 1);
        setBlock(18, 0, 10000);
        setBlock(19, 0, 1);
        setBlock(20, 0, 1); 
        setBlock(21, 0, 1);

        setBlock(0, 2, 1);
        setBlock(1, 2, 1);
        setBlock(2, 2, 1);
        setBlock(3, 2, 1);
        setBlock(4, 2, 1);
        setBlock(5, 2, 1);

        setBlock(6, 2, 1);
        setBlock(7, 2, 1);
        setBlock(8, 2, 1);
        setBlock(9, 2, 1);
        setBlock(10, 2, 1);
        setBlock(11, 2, 1);

        setBlock(12, 2, 1);

        setBlock(0, 1, 20000);
        setBlock(1, 1, 20000);
        setBlock(2, 1, 20000);
        setBlock(3, 1, 20000);

        setBlock(4, 1, 1);
        setBlock(5, 1, 1);
        setBlock(6, 1, 1);
        setBlock(7, 1, 1);
        setBlock(8, 1, 1);
        setBlock(9, 1, 1);

        setBlock(10, 1, 1);
        setBlock(11, 1, 1);
        setBlock(12, 1, 1);
        setBlock(13, 1, 1);
        setBlock(14, 1, 1);
        setBlock(15, 1, 1);

        setBlock(16, 1, 1);
        setBlock(17, 1, 1);
        setBlock(18, 1, 10000);
        setBlock(19, 1, 1);
        setBlock(20, 1, 1);
        setBlock(21, 1, 1);

        setBlock(0, 3, 20000);
        setBlock(1, 3, 20000);
        setBlock(2, 3, 20000);
        setBlock(3, 3, 20000);

        setBlock(4, 3, 1);
        setBlock(5, 3, 1);
        setBlock(6, 3, 1);
        setBlock(7, 3, 1);
        setBlock(8, 3, 1);
        setBlock(9, 3, 1);

        setBlock(10, 3, 1);
        setBlock(11, 3, 1);
        setBlock(12, 3, 1);
        setBlock(13, 3, 1);
        setBlock(14, 3, 1);
        setBlock(15, 3, 1);

        setBlock(16, 3, 1);
        setBlock(17, 3, 1);
        setBlock(18, 3, 10000);
        setBlock(19, 3, 1);
        setBlock(20, 3, 1);
        setBlock(21, 3, 1);

        setBlock(0, 4, 20000);
        setBlock(1, 4, 20000);
        setBlock(2, 4, 20000);
        setBlock(3, 4, 20000);

        setBlock(4, 4, 1);
        setBlock(5, 4, 1);
        setBlock(6, 4, 1);
        setBlock(7, 4, 1);
        setBlock(8, 4, 1);
        setBlock(9, 4, 1);
        setBlock(11, 4, 1);

        setBlock(17, 4, 1);
        setBlock(18, 4, 10000);
        setBlock(19, 4, 1);
        setBlock(23, 4, 1);
        setBlock(24, 4, 1);


        setBlock(13, 2, 1);
        setBlock(14, 2, 1);
        setBlock(15, 2, 1);
        setBlock(16, 2, 1);
        setBlock(17, 2, 1);
        setBlock(18, 2, 1);
        setBlock(19, 2, 1);
        setBlock(20, 2, 1);
        setBlock(21, 2, 1);
        setBlock(22, 2, 1);


        setBlock(22, 0, 1);
        setBlock(22, 1, 1);
        setBlock(22, 4, 1);

        setBlock(23, 2, 1);

        setBlock(25, 2, 1);
        setBlock(26, 2, 1);
        setBlock(27, 2, 1);
        setBlock(28, 2, 1);
    }
}
