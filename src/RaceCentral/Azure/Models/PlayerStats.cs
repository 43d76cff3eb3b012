/*
 * Player coin, ticket, experience and league point values with an id, tagged with the kind of
 * stats change.
 */
namespace RaceCentral.Azure.Models
{
	public class PlayerStats
	{
		public PlayerStats () { }

		public string id { get; set; }
		public int coins { get; set; }
		public int tickets { get; set; }
		public int experience { get; set; }
		public int leaguePoints { get; set; }
		public StatsChangeType type { get; set; }
	}
}
