/*
 * Login response that LoginManager passes to the client and to player progression. It carries the
 * player, level and league caps, multipliers, config, time since the last login and whether the
 * nickname may be changed.
 */
using System;
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class LoginPlayerResult
	{
		public LoginPlayerResult()
		{

		}
        
        public Player Player { get; set; }

        public List<LevelCap> LevelCaps { get; set; }
        
        public List<LeagueRankCap> LeagueRankCaps { get; set; }

        public MultiplierData MultiplierData { get; set; }

        public RaceCentralConfig RaceCentralConfig { get; set; }

        public TimeSpan TimeSinceLastLogin { get; set; }

        public bool IsNicknameChangeAllowed { get; set; }
    }
}
