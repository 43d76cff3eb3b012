namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// Profile shown to other players, with cup and tour totals in place of currencies and email.
    /// </summary>
    public class PublicPlayer : CompactPlayer
    {
        public PublicPlayer() { }

        public int Experience { get; set; }
        public TeamData TeamData { get; set; }

        #region Cups
        /// <summary>
        /// Overall Cup Stats
        /// </summary>
        public int CupsFinishedTotal { get; set; }

        /// <summary>
        /// First Places in Cups
        /// </summary>
        public int Cup1stPlaces { get; set; }

        /// <summary>
        /// Second Places in Cups
        /// </summary>
        public int Cup2ndPlaces { get; set; }

        /// <summary>
        /// Third Places in Cups
        /// </summary>
        public int Cup3rdPlaces { get; set; }
        #endregion

        #region Tours

        /// <summary>
        /// Overall Tour Stats
        /// </summary>
        public int ToursTotalCount { get; set; }

        /// <summary>
        /// Gold Tier Tours
        /// </summary>
        public int TourGoldTiers { get; set; }

        /// <summary>
        /// Silver Tier Tours
        /// </summary>
        public int TourSilverTiers { get; set; }

        /// <summary>
        /// Bronze Tier Tours
        /// </summary>
        public int TourBronzeTiers { get; set; }

        /// <summary>
        /// Consolation Tier Tours
        /// </summary>
        public int TourConsolationTiers { get; set; }

        #endregion
    }
}
