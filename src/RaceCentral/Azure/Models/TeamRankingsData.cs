/*
 * Ranked list of team summaries, plus the current team's nullable position and its summary.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class TeamRankingsData
	{
		public TeamRankingsData () { }

		public List<TeamCompactData> TeamDatas { get; set; }
		public int? CurrentTeamPosition { get; set; }
		public TeamCompactData CurrentTeamData { get; set; }
	}
}
