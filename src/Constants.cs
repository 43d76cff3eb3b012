using System.Linq;

/// <summary>
/// Game balance and track editor tables. The editor grid is GRIDSIZEMAX cells square: a track area
/// of GRIDSIZE plus the editor level (at most GRIDMAXLEVEL) cells starting at GRIDOFFSETSTART, with
/// the decoration zone around it.
/// </summary>
public static class Constants
{
    public const string SFX_ENABLED = "SFX_ENABLED";
    public const string MUSIC_ENABLED = "MUSIC_ENABLED";

    public const int GRIDSIZEMAX = 14;
    public const int GRIDSIZE = 5;
    public const int GRIDMAXLEVEL = 5;
    public const int GRIDOFFSETSTART = 2;
    public const int GRIDOFFSETEND = 2;
    /// <summary>
    /// Visible grid beyond GRIDSIZE and the level: both decoration zones.
    /// </summary>
    public const int DEFAULTLEVELSIZE = 4;

    /// <summary>
    /// Showroom order of the cars.
    /// </summary>
    public static readonly string[] CARORDER =
    {
        "Street1", "Street2", "Street3", "Street4", "Street5", "Street6", "Street9", "Street10", "Street11",
        "Street12", "Street13", "Street14", "Street15", "Rally1", "Rally2", "Rally3", "Rally4", "Rally5",
        "Rally6", "Rally7", "Race1", "Race2", "Race3", "Boss1", "Boss2", "Boss3", "Boss4", "Boss5"
    };
    public static readonly string[] BOSSCARS = { "Boss1", "Boss2", "Boss3", "Boss4", "Boss5" };
    /// <summary>
    /// Cars the tutorial may hand out as the first car; the default car is the one every player owns.
    /// </summary>
    public static readonly string[] STARTSELECTEDCARS = { RaceCentral.Enums.DEFAULTCAR };

    /// <summary>
    /// Handling multipliers per upgrade level: six levels per class, C from 0, B from 6, A from 12,
    /// S from 18 (PlayerProgression.GetFirstUpgradeLevelInClass).
    /// </summary>
    public static readonly float[] TuningLevelValuesTopSpeed = Enumerable.Range(0, 24).Select(x => 1f + 0.02f * x).ToArray();
    public static readonly float[] TuningLevelValuesTurnSpeed = Enumerable.Range(0, 24).Select(x => 1f + 0.02f * x).ToArray();
    public static readonly float[] TuningLevelValuesGrip = Enumerable.Range(0, 24).Select(x => 1f + 0.02f * x).ToArray();

    /// <summary>
    /// Coins for moving a car up from class C, B and A.
    /// </summary>
    public static readonly int[] ClassUpgradePrice = { 5000, 15000, 40000 };

    /// <summary>
    /// Reward multiplier by the last boss beaten (0 = none yet).
    /// </summary>
    public static readonly float[] LeagueReward = { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };

    /// <summary>
    /// Reward for publishing a track, by league rank.
    /// </summary>
    public static readonly int[] TrackPublishCoinReward = { 500, 750, 1000, 1250, 1500, 1750, 2000, 2500 };
    public static readonly int[] TrackPublishTicketReward = { 1, 1, 2, 2, 3, 3, 4, 5 };

    /// <summary>
    /// The start/finish piece.
    /// </summary>
    public static readonly int[] STARTLINEBLOCKS = { 2 };

    /// <summary>
    /// Pieces that reward cards hand out, by theme: all but the basic pieces 0-3 and the empty 18.
    /// </summary>
    public static readonly int[] REWARDBLOCKS = { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 19, 20, 21, 22 };
    public static readonly int[] REWARDBLOCKSGRAVEYARD = { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 19, 20, 21 };
    public static readonly int[] REWARDBLOCKSWINTER = { 4, 5, 6, 7, 8, 9, 11, 17, 19, 22, 23, 24 };
    public static readonly int[] REWARDDECORATIONS = Enumerable.Range(0, 29).Where(x => x != 24).ToArray();

    /// <summary>
    /// Decorations offered in each theme.
    /// </summary>
    public static readonly int[] ASPHALTDECORATIONS = { 0, 1, 2, 3, 4, 5, 6, 7 };
    public static readonly int[] RALLYDECORATIONS = { 8, 9, 10, 11, 12, 13 };
    public static readonly int[] GRAVEYARDDECORATIONS = { 14, 15, 16, 17, 18, 19, 20, 21 };
    public static readonly int[] WINTERDECORATIONS = { 22, 23, 25, 26, 27, 28 };

    /// <summary>
    /// Coins per piece, by block number; the basic pieces 0-3 and the empty 18 are free.
    /// </summary>
    public static readonly int[] AsphaltBlockPrice = BlockPrices(25, 100);
    public static readonly int[] GravelBlockPrice = BlockPrices(25, 100);
    public static readonly int[] GraveyardBlockPrice = BlockPrices(25, 150);
    public static readonly int[] WinterBlockPrice = BlockPrices(25, 150);
    public static readonly int[] DecorationBlockPrice = Enumerable.Repeat(50, 29).ToArray();

    static int[] BlockPrices(int count, int price)
    {
        return Enumerable.Range(0, count).Select(x => x < 4 || x == 18 ? 0 : price).ToArray();
    }
}
