/*
 * Pairs a highscore with its position on a scoreboard.
 */
namespace RaceCentral.Azure.Models
{
	public class ScoreboardItem
	{
		public ScoreboardItem () { }

		public int Position { get; set; }
		public BaseHighscore Highscore { get; set; }
	}
}
