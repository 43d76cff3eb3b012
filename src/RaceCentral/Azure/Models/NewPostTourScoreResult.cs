/*
 * Posted tour score result: highscore id, optional reward tier and the player.
 */
namespace RaceCentral.Azure.Models
{
    public class NewPostTourScoreResult
    {
        public NewPostTourScoreResult()
        {

        }

        public string HighScoreId { get; set; }

        public RewardTier? RewardTier { get; set; }

        public Player Player { get; set; }
    }
}
