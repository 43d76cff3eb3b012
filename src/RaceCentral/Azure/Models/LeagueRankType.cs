namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// League ranks as the server numbers them (League.LeagueRank); Sunday is below the first.
    /// </summary>
    public enum LeagueRankType
    {
        Sunday = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
        Platinum = 4,
        Legends = 5
    }
}
