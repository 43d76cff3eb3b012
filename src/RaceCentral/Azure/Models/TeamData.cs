/*
 * Full team record that adds a description, members with roles, a member cap and visibility.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class TeamData : TeamCompactData
	{
		public TeamData () { }

		public string Description { get; set; }
		public List<TeamMember> TeamMembers { get; set; }
		public int MaxMembers { get; set; }
		public TeamVisibility Visibility { get; set; }
	}
}
