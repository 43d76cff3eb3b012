/*
 * Map preview extended with a nullable player tier, a tour map type and a score count.
 */
namespace RaceCentral.Azure.Models
{
	public class TourMapPreview : MapPreview
	{
		public TourMapPreview () { }

		public RewardTier? PlayerTier { get; set; }
		public TourMapType TourMapType { get; set; }
		public int ScoresOnMap { get; set; }
	}
}
