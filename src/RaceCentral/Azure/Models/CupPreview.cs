/*
 * Describes a cup as it is listed: its ids and name, whether the player took part, entry fees,
 * prize tiers, maps, expiry and time left.
 */
using System;
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class CupPreview
    {
        /// <summary>
        /// Groups the prize amounts of one tier, with each kind held as an int array.
        /// </summary>
        public class PriceContainer
        {
            public PriceContainer() { }

            // Coin
            public int[] CoinPrizes { get; set; }

            // League Points
            public int[] LeaguePointPrizes { get; set; }

            // Experience
            public int[] ExperiencePrizes { get; set; }
        }

        public CupPreview()
        {

        }

        public string CupId { get; set; }

        public string CupPoolId { get; set; }

        public string Name { get; set; }

        public bool Participated { get; set; }

        /// <summary>
        /// Nullable, unlike SpecialPrize, so a cup can carry no car class.
        /// </summary>
        public CarPerformance? CarClass { get; set; }

        public CarPerformance SpecialPrize { get; set; }

        public int EntryFee { get; set; }

        public int SpecialEntryFee { get; set; }

        public List<PriceContainer> PrizeContainers { get; set; }

        public List<MapPreview> MapPreviews { get; set; }

        public bool Expired { get; set; }

        public TimeSpan TimeLeft { get; set; }
    }
}
