/*
 * A ghost car opponent in a tour, paired with its coin prize.
 */
namespace RaceCentral.Azure.Models
{
	public class TourCompetitor
	{
		public TourCompetitor () { }

		public GhostCarData GhostCar { get; set; }
		public int CoinPrize { get; set; }
	}
}
