/*
 * Tour score-post result that adds a nullable reward tier to the base.
 */
namespace RaceCentral.Azure.Models
{
	public class PostTourScoreResult : PostScoreResult
	{
		public PostTourScoreResult () { }

		public RewardTier? RewardTier { get; set; }
	}
}
