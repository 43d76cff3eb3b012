/*
 * Base score result: the player's own scoreboard entry plus a list of entries.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class ScoreResult
	{
		public ScoreResult () { }

		public ScoreboardItem PlayerScore { get; set; }
		public List<ScoreboardItem> Scores { get; set; }
	}
}
