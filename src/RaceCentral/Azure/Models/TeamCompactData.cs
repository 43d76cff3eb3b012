/*
 * Team summary with id, name, avatar and country codes, score and participant ids. TeamData
 * extends it with the full team details.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class TeamCompactData
	{
		public TeamCompactData () { }

		public string Id { get; set; }
		public string Name { get; set; }
		public string AvatarCode { get; set; }
		public string CountryCode { get; set; }
		public int Score { get; set; }
		public List<string> TeamParticipantIds { get; set; }
	}
}
