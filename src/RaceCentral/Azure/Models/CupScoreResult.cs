/*
 * Cup score result that adds the cup standings.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class CupScoreResult : ScoreResult
    {
		public CupScoreResult()
		{

		}

        public List<CupStandingItem> ScoreboardItems { get; set; }
    }
}
