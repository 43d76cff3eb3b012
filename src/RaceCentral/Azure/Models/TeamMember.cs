/*
 * Links a compact player record to that player's role in a team.
 */
namespace RaceCentral.Azure.Models
{
	public class TeamMember
	{
		public TeamMember () { }

		public CompactPlayer Player { get; set; }
		public TeamRole TeamRole { get; set; }
	}
}
