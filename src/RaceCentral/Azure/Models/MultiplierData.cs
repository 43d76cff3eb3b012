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
        /// Null or zero means no timed boost is active.
        /// </summary>
        public TimeSpan? RewardMultiplierTimeLeft { get; set; }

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
						// The time left is measured from app start, not from login. A boost of 600
						// seconds received 100 seconds after startup therefore lasts only 500 more
						// seconds, and any restart gives it a full 600 seconds again.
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
