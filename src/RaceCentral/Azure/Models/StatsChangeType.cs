namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// Enum to determine the reason stats were changed, example: bought currency through iap.
    /// 
    /// Value: 6 change currency through conversion
    /// Value: 5 change currency through debug
    /// Value: 4 change currency through use ingame (including purchased speed ups)
    /// Value: 3 change currency through reward
    /// Value: 2 change currency through watched ad
    /// Value: 1 change currency through iap
    /// Value: 0 other
    /// </summary>
    public enum StatsChangeType
    {
        /// <summary>
        /// Zero is the default, so any change without a stated reason counts as other.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Numbers match the summary list above; keep both in step when adding a reason.
        /// </summary>
        BoughtIap = 1,
        WatchedAd = 2,
        GainedReward = 3,
        UsedCurrency = 4,
        Debug = 5,
        Converted = 6
    }
}
