/// <summary>
/// The value of an editor track: the summed shop price of its pieces. With cards set, only the
/// pieces that cost something count, the ones won from reward cards or bought; the basic pieces
/// and the empty cell are free.
/// </summary>
public static class TrackRewardCalculator
{
    public static int GetTrackReward(EditorMapData map, bool cards)
    {
        int value = 0;
        for (int i = 0; i < map.TrackBlocks.Length; i++)
        {
            int price = PiecePrice(map.TrackBlocks[i], map.TrackTypes[i]);
            if (cards)
                value += price > 0 ? 1 : 0;
            else
                value += price;
        }
        return value;
    }

    static int PiecePrice(int block, int type)
    {
        int[] prices;
        switch (type)
        {
            case 0: prices = Constants.AsphaltBlockPrice; break;
            case 1: prices = Constants.GravelBlockPrice; break;
            case 2: prices = Constants.DecorationBlockPrice; break;
            case 3: prices = Constants.GraveyardBlockPrice; break;
            case 4: prices = Constants.WinterBlockPrice; break;
            default: return 0;
        }
        return block >= 0 && block < prices.Length ? prices[block] : 0;
    }
}
