namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// What a currency change was for.
    /// </summary>
    public enum Item
    {
        Default = 0,
        Car = 1,
        CarUpgrade = 2,
        TrackBlock = 3,
        TrackRewardClaim = 4,
        Rent = 5,
        CupStart = 6,
        Retry = 7
    }
}
