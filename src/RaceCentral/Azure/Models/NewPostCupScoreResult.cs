/*
 * Posted cup score result that adds standings and the player.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class NewPostCupScoreResult : PostScoreResult
    {
		public NewPostCupScoreResult()
		{

		}

        public List<CupStandingItem> ScoreboardItems { get; set; }

        public Player Player { get; set; }
    }
}
