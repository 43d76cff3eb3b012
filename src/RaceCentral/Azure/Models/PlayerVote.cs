/*
 * A player's boolean vote for the map with the given id.
 */
namespace RaceCentral.Azure.Models
{
	public class PlayerVote
	{
		public PlayerVote () { }

		public bool GivenVote { get; set; }
		public string MapId { get; set; }
	}
}
