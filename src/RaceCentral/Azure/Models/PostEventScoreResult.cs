/*
 * Result of posting an event score: highscore id, player position and a small scoreboard.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class PostEventScoreResult
	{
		public PostEventScoreResult () { }

		public string HighscoreId { get; set; }
		public int PlayerPosition { get; set; }
		public List<ScoreboardItem> MiniScoreboard { get; set; }
	}
}
