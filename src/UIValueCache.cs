/// <summary>
/// Values the UI showed last, so counters can animate from them to the current ones.
/// </summary>
public static class UIValueCache
{
    public static int CachedCoins;
    public static int CachedTickets;
    public static float CachedTourProgressPoints;
}
