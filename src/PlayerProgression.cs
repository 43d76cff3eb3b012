/*
 * Keeps the local player's progression state in static members: currencies, experience, league
 * points, owned cars, track editor blocks, career data and shop bundle flags. Init takes the login
 * result, subscribes to backend player and multiplier updates, and derives the level, class levels
 * and league baselines from the level and rank cap tables. The Load overloads then apply saved
 * player, quest and career data, with one-time migrations keyed on a client version stored in
 * PlayerPrefs. UpdateStats applies a transaction locally, notifies listeners, caches it and sends
 * it to the backend, while backend player updates overwrite the currencies and drive level-up and
 * league-up handling. The level and league lookups read Levels and LeagueRanks, which Init sets,
 * so Init has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellaria.Azure;
using Bellaria.GameServices;
using RaceCentral;
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using RaceCentral.System;
using UnityEngine;
using Bellaria.IAP;
using LeagueRankType = RaceCentral.Azure.Models.LeagueRankType;
using StatsChangeType = RaceCentral.Azure.Models.StatsChangeType;
using CarPerformance = RaceCentral.Enums.CarPerformance;

public static class PlayerProgression
{
    /// <summary>
    /// Raised by LevelUp with one reward entry per flag set on the new level's cap, plus a
    /// transaction holding only the coin and ticket amounts.
    /// </summary>
    public delegate void LevelUpHandler(List<LevelReward> rewards, StatsTransaction transaction);

    public static event LevelUpHandler LevelUpEvent;

    /// <summary>
    /// The second argument is a snapshot of coins, tickets, experience and league points taken
    /// before the change was added, so a listener can compare the old and new totals.
    /// </summary>
    public delegate void StatsUpdateHandler(StatsTransaction change, StatsTransaction oldAmount);

    public static event StatsUpdateHandler OnStatsUpdate;

    /// <summary>
    /// Level seen at the last check. CheckLevelProgression calls LevelUp only when CurrentUserLevel
    /// is above it, and LevelUp and Init move it to the current level.
    /// </summary>
    private static int previousLevel = 0;
    /// <summary>
    /// League rank last acted on. It is passed to the league-up listener and is refreshed only when
    /// that listener reports a league-up.
    /// </summary>
    private static int previousLeagueRank = 0;

    /// <summary>
    /// Offset paired with _experience. The stored field holds the real value plus this offset, and
    /// the Experience getter subtracts it again. The L, T and C pairs below follow the same scheme.
    /// </summary>
    private static int _randE;
    private static int _experience;

    private static int _randL;
    private static int _leaguepoints;

    private static int _randT;
    private static int _tickets;

    private static int _randC;
    private static int _coins;

    /// <summary>
    /// UpdateStats appends each non-null transaction here, and no member of this class removes
    /// entries.
    /// </summary>
    public static List<StatsTransaction> DeliveryCache = new List<StatsTransaction>();

    public static LocalStats LocalPlayerStats { get; set; }

    public static List<CarData> PurchasedCars = new List<CarData>();

    public static List<TrackSlotData> TrackSlots = new List<TrackSlotData>();

    public static List<string> UnlockedCars = new List<string>();

    public static List<TrackBlockData> TrackeditorBlocks = new List<TrackBlockData>();

    public static ActiveTourData ActiveTour;

    public static ActiveCupData ActiveCup;

    public static TimeSpan TimeSinceLastLogin;

    /// <summary>
    /// Created in Init. UpdateStats calls it, so UpdateStats before Init would dereference null.
    /// </summary>
    private static RaceCentralClient.StatsApi BackendStats;

    public static void Init(LoginPlayerResult result)
    {
        // The first call also seeds the UI currency cache, inserts league points into the
        // leaderboard when the game service is authenticated, and starts purchasing. Later calls
        // repeat the rest of the setup.
        if (!Initialized)
        {
            RaceCentralClient.OnPlayerUpdateEvent += OnPlayerUpdatedEventHandler;
            RaceCentralClient.OnMultiplierUpdateEvent += OnMultiplierUpdatedEventHandler;

            // The currencies are set while Initialized is still false, so the Coins setter does
            // not count the login balance as earnings and does not touch LocalPlayerStats, which
            // may not be loaded yet.
            Coins = result.Player.Coins;
            Tickets = result.Player.Tickets;
            Experience = result.Player.Experience;
            LeaguePoints = result.Player.LeaguePoints;

            UIValueCache.CachedCoins = Coins;
            UIValueCache.CachedTickets = Tickets;

            MultiplierData = result.MultiplierData;

            // Levels and LeagueRanks must be assigned before CheckClassLevels and the baseline
            // lines below, which all scan these lists.
            Levels = result.LevelCaps;
            LeagueRanks = result.LeagueRankCaps;

            // Unlock tables are built before CheckClassLevels because it counts their keys.
            ProgressionUnlocks.InitUnlocks();
            CheckClassLevels();

            Initialized = true;

            // The baselines come from the login values, so levels and ranks already reached at
            // login do not raise a level-up or league-up on the next backend update.
            previousLevel = CurrentUserLevel;
            previousLeagueRank = GetCurrentLeagueRank;

            BackendStats = new RaceCentralClient.StatsApi();
            Achievements.CheckAllAchievements();

            if (BellariaGameService.Instance.Authenticated)
            {
                BellariaGameService.Instance.InsertToLeaderboards(LeaguePoints);
            }

            TimeSinceLastLogin = result.TimeSinceLastLogin;

            Purchaser.Instance.InitializePurchasing();
        }
        else
        {
            RaceCentralClient.OnPlayerUpdateEvent += OnPlayerUpdatedEventHandler;
            RaceCentralClient.OnMultiplierUpdateEvent += OnMultiplierUpdatedEventHandler;

            Coins = result.Player.Coins;
            Tickets = result.Player.Tickets;
            Experience = result.Player.Experience;
            LeaguePoints = result.Player.LeaguePoints;

            MultiplierData = result.MultiplierData;

            Levels = result.LevelCaps;
            LeagueRanks = result.LeagueRankCaps;

            ProgressionUnlocks.InitUnlocks();
            CheckClassLevels();

            Initialized = true;

            previousLevel = CurrentUserLevel;
            previousLeagueRank = GetCurrentLeagueRank;

            BackendStats = new RaceCentralClient.StatsApi();
            Achievements.CheckAllAchievements();
            TimeSinceLastLogin = result.TimeSinceLastLogin;
        }
    }

    /// <summary>
    /// Applies saved player data over the current values. A null argument means there is no save,
    /// and the else branch builds a fresh profile from BaseData defaults. Saved fields that are
    /// null, zero or false leave the current value unchanged, except BeatedBosses, which becomes an
    /// empty list.
    /// </summary>
    public static void Load(PlayerData playerData)
    {
        if (playerData != null)
        {
            if (playerData.PurchasedCars != null)
            {
                PurchasedCars = playerData.PurchasedCars;

                // Cars saved with no skins get skin 0 added as owned and selected as the current
                // skin.
                for(int i=0; i<PurchasedCars.Count; i++)
                {
                    if(PurchasedCars[i].OwnSkins.Count == 0)
                    {
                        Debug.Log("Add default skin in car " + PurchasedCars[i].Code);

                        PurchasedCars[i].OwnSkins = new List<int>();
                        PurchasedCars[i].OwnSkins.Add(0);
                        PurchasedCars[i].Skin = "0";
                    }
                }
            }

            if (!string.IsNullOrEmpty(playerData.LastUsedCar))
            {
                LastUsedCar = playerData.LastUsedCar;
            }

            if (playerData.TrackeditorBlocks != null)
            {
                TrackeditorBlocks = playerData.TrackeditorBlocks;

                // A fresh BaseData supplies the full default block list. When the save has fewer
                // entries, each default Code/Type pair not found in the save is appended. Example:
                // with 40 saved blocks and 42 defaults, the two absent pairs are added with their
                // default data.
                var checkBlockData = new BaseData(null).TrackeditorBlocks;
                if (TrackeditorBlocks.Count < checkBlockData.Count)
                {
                    for (int i = 0; i < checkBlockData.Count; i++)
                    {
                        Debug.Log("blocks: " + checkBlockData[i].Code + " " + checkBlockData[i].Type);
                        if (!TrackeditorBlocks.Any(x => x.Code == checkBlockData[i].Code && x.Type == checkBlockData[i].Type))
                        {
                            Debug.Log("Add missing blocks: " + checkBlockData[i].Code + " " + checkBlockData[i].Type);
                            TrackeditorBlocks.Add(checkBlockData[i]);
                        }
                    }
                }
            }

            if (playerData.ActiveTourData != null)
            {
                ActiveTour = playerData.ActiveTourData;
            }

            if (playerData.ActiveCupData != null)
            {
                ActiveCup = playerData.ActiveCupData;
            }

            if (playerData.LeagueTrackPublish)
            {
                LeagueTrackPublish = playerData.LeagueTrackPublish;
            }

            if (playerData.TrackSlots != null)
            {
                TrackSlots = playerData.TrackSlots;
            }

            if (playerData.BeatedBosses != null)
            {
                BeatedBosses = playerData.BeatedBosses;
            }
            else
            {
                BeatedBosses = new List<int>();
            }

            if (playerData.Wins != 0)
            {
                Wins = playerData.Wins;
            }

            if (playerData.WinsInRow != 0)
            {
                WinsInRow = playerData.WinsInRow;
            }

            if (playerData.CarRentedEventId != null)
            {
                CarRentedEventId = playerData.CarRentedEventId;
            }

            if (playerData.LastNewsCount != 0)
            { 
                LastNewsCount = playerData.LastNewsCount;
            }

            // The stored bundle version is 0 when the key is absent, and it selects the migrations
            // below. Each threshold is tested on its own, so an old save runs every later step as
            // well. Example: a stored 3010 skips the first block and runs the 3015, 3016 and 3019
            // steps. The version is only read here, never written.
            int oldClientVersion = 0;
            if (PlayerPrefs.HasKey("CLIENT_BUNDLE_VERSION_KEY")) oldClientVersion = PlayerPrefs.GetInt("CLIENT_BUNDLE_VERSION_KEY");

            // Below this version the active tour is dropped, and every saved editor map is cleared
            // after its placed blocks are credited back to inventory.
            if (oldClientVersion < 3000)
            {
                Debug.Log("CLIENT_VERSION_KEY was null, clearing maps & tour");
                ActiveTour = null;
                ClearAllMapDataAndReturnBlocks();
            }

            if(oldClientVersion < 3015)
            {
                // Replaces any loaded slot list with three non-premium slots marked as bought.
                TrackSlots = new List<TrackSlotData>(){
                        new TrackSlotData() { Slot = 0, Premium = false, Bought = true },
                        new TrackSlotData() { Slot = 1, Premium = false, Bought = true },
                        new TrackSlotData() { Slot = 2, Premium = false, Bought = true }
                    };


                // Guards against a null list, although the branch above has already assigned
                // BeatedBosses.
                if(BeatedBosses == null)
                {
                    BeatedBosses = new List<int>();
                }
            }

            if(oldClientVersion < 3016)
            {
                if(BeatedBosses == null)
                {
                    BeatedBosses = new List<int>();
                }
            }

            // Marks the garage tutorial as completed for saves from before this version.
            if(oldClientVersion < 3019)
            {
                PlayerPrefs.SetInt("KEY_TUTORIAL_GARAGE_DONE", 1);
            }
        }
        else
        {
            // No-save path. Stats, blocks, slots and the last used car come from BaseData
            // defaults.
            var data = new BaseData(null);

            LocalPlayerStats = new LocalStats();

            // Appends to the current list rather than replacing it, so any cars already in
            // PurchasedCars are kept.
            PurchasedCars.Add(data.GetDefaultCar());

            LastUsedCar = data.LastUsedCar;

            TrackeditorBlocks = data.TrackeditorBlocks;

            TrackSlots = data.TrackSlots;

            BeatedBosses = new List<int>();


        }
    }

    /// <summary>
    /// A null argument keeps the current quest data.
    /// </summary>
    public static void Load(LocalQuestLogData paramData)
    {
        if(paramData != null)
        {
            QuestDatas = paramData;
        }
    }

    /// <summary>
    /// Overlays career data. Zero win counts and null references are skipped, but
    /// BundleStartDateTime and LastLoginBonus are copied whenever careerData is non-null, even when
    /// they hold default values.
    /// </summary>
    public static void Load(CareerData careerData)
    {
        int oldClientVersion = 0;
        if (PlayerPrefs.HasKey("CLIENT_BUNDLE_VERSION_KEY")) oldClientVersion = PlayerPrefs.GetInt("CLIENT_BUNDLE_VERSION_KEY");

        if (careerData != null)
        {
            if (careerData.ActiveTourData != null)
            {
                ActiveTour = careerData.ActiveTourData;
            }

            if (careerData.ActiveCupData != null)
            {
                ActiveCup = careerData.ActiveCupData;
            }

            if (careerData.Wins != 0)
            {
                Wins = careerData.Wins;
            }

            if (careerData.WinsInRow != 0)
            {
                WinsInRow = careerData.WinsInRow;
            }

            if (careerData.PlayerStats != null)
            {
                LocalPlayerStats = careerData.PlayerStats;
            }

            if (careerData.CarRentedEventId != null)
            {
                CarRentedEventId = careerData.CarRentedEventId;
            }

            BundleStartDateTime = careerData.BundleStartDateTime;

            // Saves with a stored version from 1 to 3042 that do not own Street14, the car
            // GetBundleCar returns for the Beginner bundle, have that bundle marked unseen, its
            // start time reset to now and its dialog queued. This reads PurchasedCars, so the
            // PlayerData load should run first.
            if (oldClientVersion > 0 && oldClientVersion < 3043)
            {
                if (!PurchasedCars.Any(x => x.Code == "Street14"))
                {
                    PlayerPrefs.SetString("BEGINNER_BUNDLE_SHOWED", "FALSE");

                    BundleStartDateTime = DateTime.UtcNow;

                    UIDialogManager.instance.QueueBundleDialog(ShopBundles.Beginner);
                }
            }

            LastLoginBonus = careerData.LastLoginBonus;
        }
    }


    /// <summary>
    /// DateTime.MinValue means no bonus has been recorded, so the first call only stamps the
    /// current time and queues no dialog. Otherwise the dialog is queued when the stored UTC date
    /// is earlier than today's UTC date. Because only the dates are compared, a bonus at 23:50
    /// qualifies for another at 00:10.
    /// </summary>
    public static void CheckDailyBonus()
    {
        if (LastLoginBonus != DateTime.MinValue)
        {
            if (LastLoginBonus.Date < DateTime.UtcNow.Date)
            {
                LastLoginBonus = DateTime.UtcNow;

                ProgressionHandler.instance.SetLoginBonusDialogInQueue();
            }
        }
        else
        {
            LastLoginBonus = DateTime.UtcNow;
        }
    }

    public static bool AdMultiplier
    {
        // True whenever the ad multiplier from the latest MultiplierData is anything other than 1.
        // It reads MultiplierData, which is null until Init runs.
        get
        {
            bool flag = false;
            if (MultiplierData.AdMultiplier != 1)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            return flag;
        }
    }

    public static float LeagueMultiplier { get; set; }

    /// <summary>
    /// Enum values not listed return 0.
    /// </summary>
    public static int GetBundleLevel(ShopBundles paramBundle)
    {
        int level = 0;

        switch (paramBundle)
        {
            case ShopBundles.Beginner:
                level = 5;
                break;
            case ShopBundles.Amateur:
                level = 2;
                break;
            case ShopBundles.Pro:
                level = 3;
                break;
            case ShopBundles.Legend:
                level = 4;
                break;
        }

        return level;
    }

    /// <summary>
    /// These keys match the PlayerPrefs keys read by the Shop...BundleActive properties. Enum
    /// values not listed return an empty string.
    /// </summary>
    public static string GetBundleKey(ShopBundles paramBundle)
    {
        string key = string.Empty;

        switch (paramBundle)
        {
            case ShopBundles.Beginner:
                key = "BEGINNER_BUNDLE_SHOWED";
                break;
            case ShopBundles.Amateur:
                key = "AMATEUR_BUNDLE_SHOWED";
                break;
            case ShopBundles.Pro:
                key = "PRO_BUNDLE_SHOWED";
                break;
            case ShopBundles.Legend:
                key = "LEGEND_BUNDLE_SHOWED";
                break;
        }

        return key;
    }

    public static string GetBundleCar(ShopBundles paramBundle)
    {
        string carCode = string.Empty;

        switch (paramBundle)
        {
            case ShopBundles.Beginner:
                carCode = "Street14";
                break;
            case ShopBundles.Amateur:
                carCode = "Rally7";
                break;
            case ShopBundles.Pro:
                carCode = "Street6";
                break;
            case ShopBundles.Legend:
                carCode = "Race1";
                break;
        }

        return carCode;
    }

    /// <summary>
    /// Returns the first bundle, in the order Beginner, Amateur, Pro, Legend, whose flag still
    /// reads "FALSE". When all four have been shown it falls back to Beginner.
    /// </summary>
    public static ShopBundles GetCurrentBundle
    {
        get
        {
            ShopBundles curBundle = ShopBundles.Beginner;

            if(ShopBeginnerBundleActive)
            {
                curBundle = ShopBundles.Beginner;
            }
            else if(ShopAmateurBundleActive)
            {
                curBundle = ShopBundles.Amateur;
            }
            else if(ShopProBundleActive)
            {
                curBundle = ShopBundles.Pro;
            }
            else if(ShopLegendBundleActive)
            {
                curBundle = ShopBundles.Legend;
            }

            return curBundle;
        }
    }

    public static bool ShopBeginnerBundleActive
    {
        get
        {
            bool isActive = false;

            // A missing key defaults to "FALSE", so the bundle counts as active until some other
            // string is stored. Any value other than exactly "FALSE" makes it inactive.
            if(PlayerPrefs.GetString("BEGINNER_BUNDLE_SHOWED", "FALSE").Equals("FALSE"))
            {
                isActive = true;
            }

            return isActive;
        }
    }

    public static bool ShopAmateurBundleActive
    {
        get
        {
            bool isActive = false;

            if(PlayerPrefs.GetString("AMATEUR_BUNDLE_SHOWED", "FALSE").Equals("FALSE"))
            {
                isActive = true;
            }

            return isActive;
        }
    }

    public static bool ShopProBundleActive
    {
        get
        {
            bool isActive = false;

            if(PlayerPrefs.GetString("PRO_BUNDLE_SHOWED", "FALSE").Equals("FALSE"))
            {
                isActive = true;
            }

            return isActive;
        }
    }

    public static bool ShopLegendBundleActive
    {
        get
        {
            bool isActive = false;

            if(PlayerPrefs.GetString("LEGEND_BUNDLE_SHOWED", "FALSE").Equals("FALSE"))
            {
                isActive = true;
            }

            return isActive;
        }
    }

    public static DateTime BundleStartDateTime { get; set; }

    public static List<LevelCap> Levels { get; private set; }

    public static List<LeagueRankCap> LeagueRanks { get; private set; }

    public static List<LevelReward> LevelRewards { get; private set; }

    public static List<int> BeatedBosses { get; set; }

    public static LocalQuestLogData QuestDatas
    {
        get;
        set;
    }

    public static int Wins { get; set; }

    public static int WinsInRow { get; set; }

    public static bool Initialized { get; set; }

    /// <summary>
    /// Threshold from NextLeagueTypePointsNeeded minus the current points. It is zero or negative
    /// whenever that threshold is at or below LeaguePoints.
    /// </summary>
    public static int LpNeededNextLeagueRank
    {
        get { return NextLeagueTypePointsNeeded(LeaguePoints) - LeaguePoints; }
    }


    /// <summary>
    /// Highest boss id in BeatedBosses, or 0 when the list is empty. It needs Load to have set the
    /// list, because it reads Count on it.
    /// </summary>
    public static int GetLastBeatedBoss
    {
        get
        {
            int lastBossInCareer = 0;
            if(BeatedBosses.Count > 0) { lastBossInCareer = BeatedBosses.Max(); }

            return lastBossInCareer;
        }
    }

    /// <summary>
    /// Compares Experience with each cap from index 1 onward and stops at the first unmet cap.
    /// Entry 0 is never compared, so it acts as the base level 0. Example: caps [0, 100, 250, 500]
    /// with 300 experience pass indexes 1 and 2 and fail index 3, giving level 2. The result ranges
    /// from 0 to Levels.Count − 1.
    /// </summary>
    public static int CurrentUserLevel
    {
        get
        {
            int mReturn = 0;
            for (int i = 0; i < Levels.Count; i++)
            {
                int index = i + 1;
                if (index < Levels.Count)
                {
                    if (Experience >= Levels.Select(x => x.ExperienceNeeded).ToList()[index])
                    {
                        mReturn = index;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return mReturn;
        }
    }

    /// <summary>
    /// Example: with 4 caps and level 3, the sum 4 equals Levels.Count and is returned as is. So at
    /// the top level the result is one past the last cap index.
    /// </summary>
    public static int CurrentUserNextLevel
    {
        get
        {
            int mReturn = CurrentUserLevel + 1;
            if (mReturn >= Levels.Count)
            {
                mReturn = Levels.Count;
            }

            return mReturn;
        }
    }

    /// <summary>
    /// Same early-stop scan as CurrentUserLevel, but against league points, and it returns the
    /// LeagueRank field of the last reached entry rather than its position. The scan assumes the
    /// entries are in ascending order of LeaguePointsNeeded.
    /// </summary>
    public static int GetCurrentLeagueRank
    {
        get
        {
            int mReturn = 0;
            for (int i = 0; i < LeagueRanks.Count; i++)
            {
                int index = i + 1;
                if (index < LeagueRanks.Count)
                {
                    if (LeaguePoints >= LeagueRanks[index].LeaguePointsNeeded)
                    {
                        mReturn = LeagueRanks[index].LeagueRank;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return mReturn;
        }
    }

    /// <summary>
    /// Same computation as CurrentUserLevel for an arbitrary experience value. Example: with caps
    /// [0, 100, 250], an exp of 99 gives 0 and an exp of 250 gives 2.
    /// </summary>
    public static int GetPlayerLevel(int exp)
    {
        int mReturn = 0;
        for (int i = 0; i < Levels.Count; i++)
        {
            int index = i + 1;
            if (index < Levels.Count)
            {
                if (exp >= Levels.Select(x => x.ExperienceNeeded).ToList()[index])
                {
                    mReturn = index;
                }
                else
                {
                    break;
                }
            }
        }

        return mReturn;
    }

    /// <summary>
    /// Same scan as GetCurrentLeagueRank, but it returns the entry's LeagueIndex.
    /// </summary>
    public static int PlayerCurrentLeague
    {
        get
        {
            int mReturn = 0;
            for (int i = 0; i < LeagueRanks.Count; i++)
            {
                int index = i + 1;
                if (index < LeagueRanks.Count)
                {
                    if (LeaguePoints >= LeagueRanks[index].LeaguePointsNeeded)
                    {
                        mReturn = LeagueRanks[index].LeagueIndex;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return mReturn;
        }
    }

    /// <summary>
    /// The setter does nothing when the value is unchanged. Otherwise it draws a new offset that
    /// differs from the old one and stores value plus offset. Example: real 120 with offset 4 is
    /// stored as 124, and setting 150 with a new offset of 7 stores 157 while the getter returns
    /// 150.
    /// </summary>
    public static int Experience
    {
        get { return _experience - _randE; }
        private set
        {
            if (value != Experience)
            {
                _randE = RandomValue(_randE);
                _experience = value + _randE;
            }
        }
    }

    public static int LeaguePoints
    {
        get { return _leaguepoints - _randL; }
        private set
        {
            if (value != LeaguePoints)
            {
                _randL = RandomValue(_randL);
                _leaguepoints = value + _randL;
            }
        }
    }

    public static int Tickets
    {
        get { return _tickets - _randT; }
        private set
        {
            if (value != Tickets)
            {
                _randT = RandomValue(_randT);
                _tickets = value + _randT;
            }
        }
    }

    /// <summary>
    /// After Init, an increase also adds the difference to LocalPlayerStats.totalEarnings, and
    /// decreases are not counted. Example: 500 to 800 adds 300. Any exception from the stats update
    /// is logged and swallowed, so the balance still changes.
    /// </summary>
    public static int Coins
    {
        get { return _coins - _randC; }
        private set
        {
            if (value != Coins)
            {
                try
                {
                    if(Initialized)
                    {
                        if (Coins < value)
                        {
                            LocalPlayerStats.totalEarnings += (value - Coins);
                        }
                    }
                }
                catch(Exception e) {
                    Debug.Log("LocalStats Total Earning Error:");
                    Debug.Log(e);
                }

                _randC = RandomValue(_randC);
                _coins = value + _randC;
            }
        }
    }

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so the draw is 1 to 9. Draws repeat
    /// until the result differs from the argument, so an argument outside that range accepts the
    /// first draw.
    /// </summary>
    static int RandomValue(int paramInt)
    {
        var value = UnityEngine.Random.Range(1, 10);

        while (paramInt == value)
        {
            value = UnityEngine.Random.Range(1, 10);
        }

        return value;

    }

    public static MultiplierData MultiplierData { get; private set; }

    public static int StreetClassLevel { get; set; }
    public static int RallyClassLevel { get; set; }
    public static int RaceClassLevel { get; set; }
    public static int TrackEditorLevel { get; set; }

    public static string LastUsedCar { get; set; }

    public static string CarRentedEventId { get; set; }

    public static DateTime LastLoginBonus { get; set; }

    public static int LastNewsCount { get; set; }

    public static bool LeagueTrackPublish { get; set; }

    /// <summary>
    /// Backend values replace the local ones, and each setter skips unchanged values. The level
    /// check follows, and then the league-up listener gets the new points and the stored baseline.
    /// The baseline advances only when the listener sets LeagueUp.
    /// </summary>
    private static void OnPlayerUpdatedEventHandler(Player value)
    {
        Experience = value.Experience;
        LeaguePoints = value.LeaguePoints;
        Tickets = value.Tickets;
        Coins = value.Coins;

        CheckLevelProgression(value);

        ProgressionHandler.instance.LeagueUpListener(LeaguePoints, previousLeagueRank);

        if (ProgressionHandler.LeagueUp)
        {
            previousLeagueRank = GetCurrentLeagueRank;
            ProgressionHandler.instance.SetLeagueUpInQueue();
        }
    }

    private static void OnMultiplierUpdatedEventHandler(MultiplierData data)
    {
        MultiplierData = data;
    }

    /// <summary>
    /// A null transaction is ignored. The old totals are snapshotted before the signed amounts are
    /// added, so negative amounts spend. Coin increases also pass through the Coins setter's
    /// earnings tracking. Example: Coins −2000 with UsedCurrency and CarUpgrade lowers the balance
    /// by 2000 and raises totalCostOfUpgrades by 2000. The transaction is cached and then sent to
    /// the backend.
    /// </summary>
    public static void UpdateStats(StatsTransaction transaction, StatsChangeType changeType, RaceCentral.Azure.Models.Item currencyType = RaceCentral.Azure.Models.Item.Default)
    {
        if (transaction != null)
        {
            StatsTransaction tempOld = new StatsTransaction(Coins, Tickets, Experience, LeaguePoints);

            Coins += transaction.Coins;
            Tickets += transaction.Tickets;
            Experience += transaction.Experience;
            LeaguePoints += transaction.LeaguePoints;

            if (transaction.Coins != 0 || transaction.Tickets != 0)
            {
                SoundManager.instance.PlayCashRegister();
            }

            if (OnStatsUpdate != null)
                OnStatsUpdate(transaction, tempOld);

            if (changeType == StatsChangeType.UsedCurrency && transaction.Coins < 0)
            {
                if (currencyType == RaceCentral.Azure.Models.Item.CarUpgrade)
                {
                    LocalPlayerStats.totalCostOfUpgrades += Math.Abs(transaction.Coins);
                }
                else if (currencyType == RaceCentral.Azure.Models.Item.Car)
                {
                    LocalPlayerStats.totalCostOfBoughtCars += Math.Abs(transaction.Coins);
                }
            }
            else if(changeType == StatsChangeType.GainedReward && currencyType == RaceCentral.Azure.Models.Item.TrackRewardClaim && transaction.Coins > 0)
            {
                LocalPlayerStats.moneyEarnedFromTracks += transaction.Coins;
            }

            DeliveryCache.Add(transaction);

            BackendStats.UpdateStats(transaction, changeType, currencyType);
        }
    }

    public static void ResetLevel()
    {
        previousLevel = 0;
    }

    /// <summary>
    /// The Player argument is not read. Gaining several levels at once produces a single LevelUp,
    /// which grants the rewards of the new current level only.
    /// </summary>
    public static void CheckLevelProgression(Player value)
    {
        if (CurrentUserLevel > previousLevel)
        {
            LevelUp();
        }
    }

    /// <summary>
    /// Splits a flags value into its single flags, always in the order Car, Money, TrackTheme,
    /// TrackBlock, TrackSizeUpgrade, Tickets. Example: Money combined with Tickets yields [Money,
    /// Tickets].
    /// </summary>
    private static LevelRewardType[] GetRewards(LevelRewardType reward)
    {
        var result = new List<LevelRewardType>();

        if ((reward & LevelRewardType.Car) == LevelRewardType.Car)
        {
            result.Add(LevelRewardType.Car);
        }
        if ((reward & LevelRewardType.Money) == LevelRewardType.Money)
        {
            result.Add(LevelRewardType.Money);
        }

        if ((reward & LevelRewardType.TrackTheme) == LevelRewardType.TrackTheme)
        {
            result.Add(LevelRewardType.TrackTheme);
        }
        if ((reward & LevelRewardType.TrackBlock) == LevelRewardType.TrackBlock)
        {
            result.Add(LevelRewardType.TrackBlock);
        }

        if ((reward & LevelRewardType.TrackSizeUpgrade) == LevelRewardType.TrackSizeUpgrade)
        {
            result.Add(LevelRewardType.TrackSizeUpgrade);
        }

        if ((reward & LevelRewardType.Tickets) == LevelRewardType.Tickets)
        {
            result.Add(LevelRewardType.Tickets);
        }

        return result.ToArray();
    }

    /// <summary>
    /// True when every bit of the requested type is also set in the cap's reward value. Both are
    /// compared as uint.
    /// </summary>
    public static bool ContainsReward(LevelCap cap, LevelRewardType type)
    {
        bool hasReward = false;

        uint LevelReward = (uint)cap.LevelRewardType;
        uint LevelType = (uint)type;

        if ((LevelReward & LevelType) == LevelType)
        {
            //Has Reward
            hasReward = true;
        }
        else
        {
            //Don't have reward
            hasReward = false;
        }

        return hasReward;
    }

    /// <summary>
    /// Returns the positions in Levels, which are level numbers, whose cap includes the reward.
    /// Example: if only caps 2 and 5 contain Car, the result is [2, 5].
    /// </summary>
    public static int[] GetLevelsForType(LevelRewardType type)
    {
        int count = 0;
        var t = new List<int>();


        foreach (var cap in Levels)
        {
            if (ContainsReward(cap, type))
            {
                t.Add(count);
            }
            count++;
        }

        return t.ToArray();
    }

    /// <summary>
    /// Builds the rewards for the cap at the current level. Money is 1000 at level 1 and level ×
    /// 200 otherwise, so level 8 gives 1600. Tickets are a fixed 5. A track block picks a random
    /// theme and block and credits one piece immediately. Coins and tickets are only reported
    /// through the event transaction here and are not added to the balance.
    /// </summary>
    private static void LevelUp()
    {
        int level = CurrentUserLevel;

        var rewards = GetRewards((LevelRewardType)Levels[level].LevelRewardType);

        int rewardCoins = 0;
        int rewardTickets = 0;

        List<LevelReward> rewardList = new List<LevelReward>();

        for (int i = 0; i < rewards.Length; i++)
        {
            LevelReward rw = new LevelReward();
            rw.LevelRewardType = rewards[i];
            switch (rw.LevelRewardType)
            {
                case LevelRewardType.Car:
                    break;
                case LevelRewardType.Money:
                    if (level == 1) { rewardCoins = 1000; }
                    else { rewardCoins = CurrentUserLevel * 200; }
                    rw.RewardValue = rewardCoins;
                    break;
                case LevelRewardType.Tickets:
                    rewardTickets = 5;
                    rw.RewardValue = rewardTickets;
                    break;
                case LevelRewardType.TrackBlock:
                    rw.TrackBlockType = RandomTrackTheme();
                    rw.TrackBlockSprite = RandomTrackBlockNum(rw.TrackBlockType);
                    AddNewTrackBlock(rw.TrackBlockSprite, rw.TrackBlockType);
                    break;
                case LevelRewardType.TrackSizeUpgrade:
                    TrackEditorLevel++;
                    break;
                case LevelRewardType.TrackTheme:
                    break;
                case LevelRewardType.None:

                    break;
            }

            rewardList.Add(rw);
        }

        previousLevel = CurrentUserLevel;

        // The list is cleared right after the event, so a subscriber that keeps the rewards must
        // copy them.
        LevelUpEvent(rewardList, new StatsTransaction(rewardCoins, rewardTickets, 0, 0));

        rewardList.Clear();

        // Recounts the class and editor levels for the new level.
        CheckClassLevels();
    }

    /// <summary>
    /// Only logs the time since level load and does not use the result.
    /// </summary>
    static void CurrencyCallback(Result<Player> result)
    {
        Debug.Log("test, timestamp: " + Time.timeSinceLevelLoad);
    }

    /// <summary>
    /// Enum values not listed return 0.
    /// </summary>
    public static int GetClassLevel(CarClass paramCarClass)
    {
        int paramInt = 0;

        switch(paramCarClass)
        {
            case CarClass.Street:
                paramInt = StreetClassLevel;
                break;
            case CarClass.Rally:
                paramInt = RallyClassLevel;
                break;
            case CarClass.Race:
                paramInt = RaceClassLevel;
                break;
        }

        return paramInt;
    }

    /// <summary>
    /// Resets all four levels and then counts, for each level from 0 through CurrentUserLevel,
    /// whether that level is a key in the class's unlock dictionary. Example: Street unlock keys 0,
    /// 3 and 7 at player level 5 give a StreetClassLevel of 2.
    /// </summary>
    public static void CheckClassLevels()
    {
        StreetClassLevel = 0;
        RallyClassLevel = 0;
        RaceClassLevel = 0;
        TrackEditorLevel = 0;

        for(int i=0; i<= CurrentUserLevel; i++)
        {
            if(ProgressionUnlocks.StreetClassUnlocks.ContainsKey(i))
            {
                StreetClassLevel++;
            }

            if (ProgressionUnlocks.RallyClassUnlocks.ContainsKey(i))
            {
                RallyClassLevel++;
            }

            if (ProgressionUnlocks.RaceClassUnlocks.ContainsKey(i))
            {
                RaceClassLevel++;
            }

            if (ProgressionUnlocks.TrackeditorClassUnlocks.ContainsKey(i))
            {
                TrackEditorLevel++;
            }
        }
    }

    /// <summary>
    /// Same early-stop scan as PlayerCurrentLeague, for a given point total.
    /// </summary>
    public static int GetLeagueIndex(int lp)
    {
        int mReturn = 0;
        for (int i = 0; i < LeagueRanks.Count; i++)
        {
            int index = i + 1;
            if (index < LeagueRanks.Count)
            {
                if (lp >= LeagueRanks[index].LeaguePointsNeeded)
                {
                    mReturn = LeagueRanks[index].LeagueIndex;
                }
                else
                {
                    break;
                }
            }
        }

        return mReturn;
    }

    /// <summary>
    /// Same early-stop scan as GetCurrentLeagueRank, for a given point total.
    /// </summary>
    public static int GetLeagueRank(int lp)
    {
        int mReturn = 0;
        for (int i = 0; i < LeagueRanks.Count; i++)
        {
            int index = i + 1;
            if (index < LeagueRanks.Count)
            {
                if (lp >= LeagueRanks[index].LeaguePointsNeeded)
                {
                    mReturn = LeagueRanks[index].LeagueRank;
                }
                else
                {
                    break;
                }
            }
        }

        return mReturn;
    }

    /// <summary>
    /// Sorts by threshold and adopts the rank of each entry whose threshold is strictly below lp.
    /// An exact match stops before adopting that entry. Example: thresholds 0, 100 and 300 with lp
    /// 150 adopt the 100 entry, but lp 100 stops at it and keeps the 0 entry. When lp is 0 or less,
    /// Sunday is returned.
    /// </summary>
    public static LeagueRankType GetLeagueType(int lp)
    {
        var type = LeagueRankType.Sunday;

        var ranks = LeagueRanks.OrderBy(x => x.LeaguePointsNeeded).ToList();

        for (int i = 0; i < ranks.Count; i++)
        {
            if (lp < ranks[i].LeaguePointsNeeded)
            {
                break;
            }
            if (lp == ranks[i].LeaguePointsNeeded)
            {
                break;
            }
            type = (LeagueRankType)ranks[i].LeagueRank;
        }

        return type;
    }

    /// <summary>
    /// Adds the pieces to every entry matching both code and type. When nothing matches, no entry
    /// is created and nothing is credited.
    /// </summary>
    public static void AddNewTrackBlock(int paramBlockNum, int paramBlockType, int paramNumOfPieces = 1)
    {
        for (int i = 0; i < TrackeditorBlocks.Count; i++)
        {
            if (TrackeditorBlocks[i].Code == paramBlockNum && TrackeditorBlocks[i].Type == paramBlockType)
            {
                TrackeditorBlocks[i].Own += paramNumOfPieces;
            }
        }

    }

    /// <summary>
    /// Redraws until the number is a member of the theme's reward array. Types 0 and 1 share
    /// REWARDBLOCKS, 2 uses decorations, 3 graveyard and 4 winter. For 0, 1 and 2 the draw runs
    /// from the first element up to, but excluding, the last element. For 3 and 4 it runs from 0 up
    /// to, but excluding, the last element.
    /// </summary>
    public static int RandomTrackBlockNum(int paramType)
    {
        bool goodToGo = false;
        int returnInt = 0;

        while (!goodToGo)
        {
            if (paramType == 0 || paramType == 1)
            {
                returnInt = UnityEngine.Random.Range(Constants.REWARDBLOCKS[0], Constants.REWARDBLOCKS[Constants.REWARDBLOCKS.Length - 1]);

                for (int i = 0; i < Constants.REWARDBLOCKS.Length; i++)
                {
                    if (Constants.REWARDBLOCKS[i] == returnInt)
                    {
                        goodToGo = true;
                    }
                }
            }
            else if (paramType == 3) //Graveyard
            {
                returnInt = UnityEngine.Random.Range(0, Constants.REWARDBLOCKSGRAVEYARD[Constants.REWARDBLOCKSGRAVEYARD.Length - 1]);

                for (int i = 0; i < Constants.REWARDBLOCKSGRAVEYARD.Length; i++)
                {
                    if (Constants.REWARDBLOCKSGRAVEYARD[i] == returnInt)
                    {
                        goodToGo = true;
                    }
                }
            }
            else if (paramType == 4) //Winter
            {
                returnInt = UnityEngine.Random.Range(0, Constants.REWARDBLOCKSWINTER[Constants.REWARDBLOCKSWINTER.Length - 1]);

                for (int i = 0; i < Constants.REWARDBLOCKSWINTER.Length; i++)
                {
                    if (Constants.REWARDBLOCKSWINTER[i] == returnInt)
                    {
                        goodToGo = true;
                    }
                }
            }
            else if (paramType == 2) //Decorations
            {
                returnInt = UnityEngine.Random.Range(Constants.REWARDDECORATIONS[0], Constants.REWARDDECORATIONS[Constants.REWARDDECORATIONS.Length - 1]);

                for (int i = 0; i < Constants.REWARDDECORATIONS.Length; i++)
                {
                    if (Constants.REWARDDECORATIONS[i] == returnInt)
                    {
                        goodToGo = true;
                    }
                }
            }
        }

        return returnInt;
    }

    public static int RandomTrackTheme()
    {
        // 0 to 4, since the upper bound is exclusive. This matches the types RandomTrackBlockNum
        // handles.
        int type = UnityEngine.Random.Range(0, 5);

        return type;
    }

    /// <summary>
    /// Credits each placed block of a saved map back to inventory and edits the arrays in place,
    /// which must be the same length. A 2x2 block credits one piece and then overwrites its cell
    /// and the right, lower and lower-right cells with 18. GRIDSIZEMAX serves as the row stride, so
    /// those later cells are no longer read as 2x2 blocks.
    /// </summary>
    public static void ReturnUsedBlocks(int[] paramTrack, int[] paramTrackType)
    {
        for (int i = 0; i < paramTrack.Length; i++)
        {
            if(paramTrack[i] != RaceCentral.Enums.DEFAULT_BACKGROUND_BLOCK1 && !RaceCentral.Enums.Blocks2x2.Contains(paramTrack[i]) || (paramTrackType[i] == 2 && !RaceCentral.Enums.Blocks2x2.Contains(paramTrack[i])))
            {
                AddNewTrackBlock(paramTrack[i], paramTrackType[i]);
            }
            else if(RaceCentral.Enums.Blocks2x2.Contains(paramTrack[i]))
            {
                AddNewTrackBlock(paramTrack[i], paramTrackType[i]);

                paramTrack[i] = 18;
                paramTrack[i + 1] = 18;
                paramTrack[i + Constants.GRIDSIZEMAX] = 18;
                paramTrack[i + Constants.GRIDSIZEMAX + 1] = 18;
            }
        }
    }

    /// <summary>
    /// Reads editor map slots 0 to 2 and returns the blocks of each map that loads, then clears the
    /// stored maps.
    /// </summary>
    public static void ClearAllMapDataAndReturnBlocks()
    {
        for(int i=0; i<3; i++)
        {
            EditorMapData mMap = DataUtils.LoadEditorMapData(i);
            if(mMap != null)
            {
                ReturnUsedBlocks(mMap.TrackBlocks, mMap.TrackTypes);
            }
        }

        DataUtils.ClearMaps();
    }

    /// <summary>
    /// Sorts by LeagueIndex and indexes the list with the current LeagueIndex, so index values must
    /// match list positions. It returns the threshold of the first entry, in that order, sharing
    /// the current rank. Example: if indexes 3, 4 and 5 are all Silver and the player is at 4, the
    /// result is index 3's threshold.
    /// </summary>
    public static int CurrentLeagueTypePointsNeeded(int currentLeaguePoints)
    {
        int pointsNeeded = 0;
        var currentLeague = GetLeagueIndex(currentLeaguePoints);

        var ranks = LeagueRanks.OrderBy(x => x.LeagueIndex).ToList();
        var leagueType = (LeagueRankType)ranks[currentLeague].LeagueRank;

        pointsNeeded = ranks.Where(x => x.LeagueRank == (int)leagueType).FirstOrDefault().LeaguePointsNeeded;

        return pointsNeeded;
    }

    public static int NextLeagueTypePointsNeeded(int currentLeaguePoints)
    {
        int pointsNeeded = 0;
        var currentLeague = GetLeagueIndex(currentLeaguePoints);

        var ranks = LeagueRanks.OrderBy(x => x.LeagueIndex).ToList();
        var leagueType = (LeagueRankType)ranks[currentLeague].LeagueRank;

        // Each type maps to the next rank value, from Sunday to 1 up through Platinum to 5, and
        // Legends also maps to 5. The result is the threshold of the first entry holding that
        // rank.
        switch (leagueType)
        {
            case LeagueRankType.Sunday:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 1).FirstOrDefault().LeaguePointsNeeded;
                break;
            case LeagueRankType.Bronze:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 2).FirstOrDefault().LeaguePointsNeeded;
                break;
            case LeagueRankType.Silver:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 3).FirstOrDefault().LeaguePointsNeeded;
                break;
            case LeagueRankType.Gold:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 4).FirstOrDefault().LeaguePointsNeeded;
                break;
            case LeagueRankType.Platinum:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 5).FirstOrDefault().LeaguePointsNeeded;
                break;
            case LeagueRankType.Legends:
                pointsNeeded = ranks.Where(x => x.LeagueRank == 5).FirstOrDefault().LeaguePointsNeeded;
                break;
        }

        return pointsNeeded;
    }

    /// <summary>
    /// Each tier starts 6 upgrade levels above the previous one: C at 0, B at 6, A at 12 and S at
    /// 18. Other values give 0.
    /// </summary>
    public static int GetFirstUpgradeLevelInClass(CarPerformance paramPerf)
    {
        int level = 0;

        if (paramPerf == CarPerformance.C)
        {
            level = 0;
        }
        else if (paramPerf == CarPerformance.B)
        {
            level = 6;
        }
        else if (paramPerf == CarPerformance.A)
        {
            level = 12;
        }
        else if (paramPerf == CarPerformance.S)
        {
            level = 18;
        }

        return level;
    }

    /// <summary>
    /// A rewarded car starts at its tier's first upgrade level in all three stats, with skin 0
    /// owned and selected. Unlike AddPurchasedCar, it does not check for an already owned code. The
    /// sort assigns a new list, so earlier references to PurchasedCars are not updated.
    /// </summary>
    public static void AddCarReward(Car paramCar)
    {
        CarData mData = new CarData();
        mData.Code = paramCar.CarCode;
        mData.Skin = "0";
        mData.GripUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
        mData.TopSpeedUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
        mData.TurnSpeedUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
        mData.CarPerformanceClass = paramCar.Performance;
        mData.OwnSkins = new List<int>();
        mData.OwnSkins.Add(0);

        PurchasedCars.Add(mData);

        PurchasedCars = PurchasedCars.OrderBy(x => x.Code).ToList();

    }

    /// <summary>
    /// Wins works as a score. A win adds 1, or resets a negative score to 0. A semi keeps 75% of a
    /// positive score and lowers a negative one by 1. Any other tier halves a positive score and
    /// lowers a non-positive one by 1. Example with 7: a win gives 8, a semi gives 5 (5.25
    /// truncated) and another tier gives 3.
    /// </summary>
    public static void SetWins(int paramTier)
    {
        float winsTemp = 0;

        if (paramTier == (int)TourWinTier.Win)
        {
            if (Wins < 0)
            {
                winsTemp = 0;
            }
            else
            {
                winsTemp = Wins + 1;
            }
        }
        else if (paramTier == (int)TourWinTier.Semi)
        {
            if (Wins < 0) { winsTemp = Wins - 1; }
            else { winsTemp = Wins * 0.75f; }
        }
        else
        {
            if (Wins > 0) { winsTemp = Wins / 2; }
            else { winsTemp = Wins - 1; }
        }

        Wins = (int)winsTemp;

        // The streak grows only on a win and resets otherwise. The tour streak quest is checked
        // either way, in Tour mode only. The best streak is updated on wins.
        if (paramTier == (int)TourWinTier.Win)
        {
            WinsInRow++;

            if (GameManager.CurrentGameMode == GameModes.Tour)
            {
                QuestManager.instance.Checker.QuestCheck(QuestType.TourStreak, paramTier);
            }

            if (WinsInRow > LocalPlayerStats.bestWinningStreak)
            {
                LocalPlayerStats.bestWinningStreak = WinsInRow;
            }
        }
        else
        {
            WinsInRow = 0;

            if (GameManager.CurrentGameMode == GameModes.Tour)
            {
                QuestManager.instance.Checker.QuestCheck(QuestType.TourStreak, paramTier);
            }
        }
    }

    /// <summary>
    /// Tries each integer class value from 0 up to the model enum's S value, and the last one found
    /// among owned cars wins. It returns C when no car matches.
    /// </summary>
    public static CarPerformance HighestPerformanceCarClass()
    {
        var returnVar = CarPerformance.C;

        for (int i = 0; i < (int)RaceCentral.Azure.Models.CarPerformance.S + 1; i++)
        {
            if (PurchasedCars.FindAll(x => (int)x.CarPerformanceClass == i).Count > 0)
            {
                returnVar = (CarPerformance)i;
            }
        }

        return returnVar;
    }

    /// <summary>
    /// The two CarPerformance enums are different types, so the classes are matched by name.
    /// </summary>
    public static bool HasVehicle(RaceCentral.Azure.Models.CarPerformance carClass)
    {
        bool found = false;

        for (int i = 0; i < PurchasedCars.Count; i++)
        {
            if (!found)
            {
                if (PurchasedCars[i].CarPerformanceClass.ToString().Equals(carClass.ToString()))
                {
                    found = true;
                }
            }
        }

        return found;
    }

    public static bool HasVehicle(CarPerformance carClass)
    {
        bool found = false;

        for (int i = 0; i < PurchasedCars.Count; i++)
        {
            if (!found)
            {
                if (PurchasedCars[i].CarPerformanceClass == carClass)
                {
                    found = true;
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Maps by value name. Null, or any value other than C, B, A or S, maps to C.
    /// </summary>
    public static RaceCentral.Enums.CarPerformance GetEnumPerformance(RaceCentral.Azure.Models.CarPerformance? paramPerformance)
    {
        if (paramPerformance.GetValueOrDefault() == RaceCentral.Azure.Models.CarPerformance.C && paramPerformance != null)
        {
            return RaceCentral.Enums.CarPerformance.C;
        }
        else if (paramPerformance.GetValueOrDefault() == RaceCentral.Azure.Models.CarPerformance.B && paramPerformance != null)
        {
            return RaceCentral.Enums.CarPerformance.B;
        }
        else if (paramPerformance.GetValueOrDefault() == RaceCentral.Azure.Models.CarPerformance.A && paramPerformance != null)
        {
            return RaceCentral.Enums.CarPerformance.A;
        }
        else if (paramPerformance.GetValueOrDefault() == RaceCentral.Azure.Models.CarPerformance.S && paramPerformance != null)
        {
            return RaceCentral.Enums.CarPerformance.S;
        }
        else { return RaceCentral.Enums.CarPerformance.C; }
    }

    private static float tempLastTime = 0;
    /// <summary>
    /// Adds the time elapsed since the previous call. The first call counts from 0. Example: calls
    /// at 30 and then 45 add 30 and then 15. A smaller value than the previous one subtracts time.
    /// </summary>
    public static void CalculateCurrentPlayTime(float timeFromStart)
    {
        var delta = timeFromStart - tempLastTime;
        tempLastTime = timeFromStart;

        LocalPlayerStats.totalPlayTime += delta;
    }

    //Car spesific for CarShop
    public static void AddPurchasedCar(string paramCarCode)
    {
        // Codes already owned are ignored. The car's performance class comes from
        // CarSelectHandler, and the new entry starts with the same values as in AddCarReward.
        if (!PurchasedCars.Any(x => x.Code == paramCarCode))
        {
            Car paramCar = CarSelectHandler.instance.GetCarValuesWithCarcode(paramCarCode);

            CarData mData = new CarData();
            mData.Code = paramCar.CarCode;
            mData.Skin = "0";
            mData.GripUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
            mData.TopSpeedUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
            mData.TurnSpeedUpgrade = GetFirstUpgradeLevelInClass(paramCar.Performance);
            mData.CarPerformanceClass = paramCar.Performance;
            mData.OwnSkins = new List<int>();
            mData.OwnSkins.Add(0);

            PurchasedCars.Add(mData);

            PurchasedCars = PurchasedCars.OrderBy(x => x.Code).ToList();
        }
    }

    /// <summary>
    /// Adds the result, sorts newest first, and once there are more than 10 entries removes the one
    /// with the oldest date. Called once per result, this keeps the history at 10 entries.
    /// </summary>
    public static void SetEventStatsPosition(EventResultData paramData, DateTime paramDate)
    {
        EventStat mStat = new EventStat();
        mStat.Eventdate = paramDate;
        mStat.Position = paramData.Position;

        LocalPlayerStats.EventHistory.Add(mStat);

        LocalPlayerStats.EventHistory = LocalPlayerStats.EventHistory.OrderByDescending(x => x.Eventdate).ToList();

        if (LocalPlayerStats.EventHistory.Count > 10)
        {
            var tempStat = LocalPlayerStats.EventHistory.OrderBy(x => x.Eventdate).ToList()[0];

            LocalPlayerStats.EventHistory.Remove(tempStat);
        }
    }
}
