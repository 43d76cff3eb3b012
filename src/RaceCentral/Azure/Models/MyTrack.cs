/*
 * A player's own track in its slot, with league rank, coin income and cap, refresh and claim
 * times, and a reward.
 */
using System;

namespace RaceCentral.Azure.Models
{
    public class MyTrack : BaseMyTrack
    {
        public MyTrack()
        {

        }

        public LeagueRankType CurrentLeagueRank { get; set; }
        public int TargetTimeLeaguePoints { get; set; }

        public int CoinsPerHour { get; set; }

        public int CurrentCoins { get; set; }

        public int MaxCoins { get; set; }

        public DateTime RefreshTime { get; set; }

        public DateTime LastClaimed { get; set; }

        public RewardData RewardData { get; set; }
    }
}
