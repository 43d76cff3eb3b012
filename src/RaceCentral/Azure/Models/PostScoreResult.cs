/*
 * Score result extended with flags for an improved best lap or total.
 */
namespace RaceCentral.Azure.Models
{
	public class PostScoreResult : ScoreResult
	{
		public PostScoreResult () { }

		public bool BestLapImproved { get; set; }
		public bool TotalImproved { get; set; }
	}
}
