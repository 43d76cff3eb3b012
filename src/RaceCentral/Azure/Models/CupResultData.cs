/*
 * One cup outcome for the mailbox: name, position, score and reward.
 */
namespace RaceCentral.Azure.Models
{
    public class CupResultData
    {
        public CupResultData()
        {

        }

        public string Name { get; set; }

        public int Position { get; set; }

        public float Score { get; set; }

        public RewardData RewardData { get; set; }
    }
}
