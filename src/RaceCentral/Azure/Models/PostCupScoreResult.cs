/*
 * Cup score-post result that adds cup standings to the base post result.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class PostCupScoreResult : PostScoreResult
	{
		public PostCupScoreResult () { }

		public List<CupStandingItem> ScoreboardItems { get; set; }
	}
}
