/*
 * Tour score result that adds a nullable reward tier to the base.
 */
namespace RaceCentral.Azure.Models
{
	public class TourScoreResult : ScoreResult
	{
		public TourScoreResult () { }

		public RewardTier? RewardTier { get; set; }
	}
}
