using System;
using UnityEngine;

namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// Reward multipliers sent at login. Values of 1 leave rewards unchanged.
    /// </summary>
    public class MultiplierData
    {
        public MultiplierData()
        {

        }

        /// <summary>
        /// Null or zero means no timed boost is active. The time left is kept on the
        /// Time.realtimeSinceStartup clock, counted from when it is received, as its readers measure it.
        /// </summary>
        public TimeSpan? RewardMultiplierTimeLeft
        {
            get { return _rewardMultiplierTimeLeft; }
            set { _rewardMultiplierTimeLeft = value + TimeSpan.FromSeconds(Time.realtimeSinceStartup); }
        }

        private TimeSpan? _rewardMultiplierTimeLeft;

        public float AdMultiplier { get; set; }

        private float _rewardMultiplier;
        public float RewardMultiplier
        {
            get
            {
                if (RewardMultiplierTimeLeft.HasValue)
                {
                    if (RewardMultiplierTimeLeft.Value.TotalSeconds > 0)
                    {
						// The time left is counted from when it was received, so a boost of 600 seconds
						// lasts 600 seconds from that moment.
						if (Time.realtimeSinceStartup < RewardMultiplierTimeLeft.Value.TotalSeconds)
                        {
                            return _rewardMultiplier;
                        }
                    }
                }
                // Once the boost expires, the multiplier becomes neutral regardless of the stored
                // value.
                return 1f;
            }

            set
            {
                _rewardMultiplier = value;
            }
        }

        public float CoinMultiplier { get; set; }

        public float LeagueMultiplier { get; set; }

        public float CoinMultipliersCombined
        {
            get
            {
                // For example, 2 × 1.5 × 1 gives 3.
                return RewardMultiplier * CoinMultiplier * LeagueMultiplier;
            }
        }

        public float NotCoinMultipliersCombined
        {
            get
            {
                // Only the timed reward multiplier applies to non-coin rewards.
                return RewardMultiplier;
            }
        }
    }
}
