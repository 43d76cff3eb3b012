/*
 * Challenge message data with an objective, a map highscore, a reward, and a deadline in minutes
 * that may be null.
 */
namespace RaceCentral.Azure.Models
{
    public class ChallengeData : ResponsibleMessageData
    {
        public ChallengeData()
        {

        }

        public ChallengeObjective ChallengeObjective { get; set; }

        public BaseHighscore MapHighscore { get; set; }

        public RewardData RewardData { get; set; }

        public int? DeadlineInMinutes { get; set; }
    }
}
