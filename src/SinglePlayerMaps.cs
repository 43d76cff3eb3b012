using System.Linq;

/// <summary>
/// Tracks that need no server, as the comma-separated cell strings of MapData (14 x 14 cells):
/// block numbers, rotations and block types. The one track here is the empty grid.
/// </summary>
public static class SinglePlayerMaps
{
    public static readonly string[] TRACKS = { Cells("18") };
    public static readonly string[] TRACKSROTATION = { Cells("0") };
    public static readonly string[] TRACKSBLOCKTYPE = { Cells("0") };

    static string Cells(string value)
    {
        return string.Join(",", Enumerable.Repeat(value, RaceCentral.Enums.TRACK_SIZE_MAX));
    }
}
