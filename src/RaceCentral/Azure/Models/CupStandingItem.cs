/*
 * Pairs a player with a cup score.
 */
namespace RaceCentral.Azure.Models
{
    public class CupStandingItem
    {
		public CupStandingItem()
		{

		}

        public Player Player { get; set; }

        public int Score { get; set; }
    }
}
