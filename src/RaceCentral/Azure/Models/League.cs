/*
 * League types: a min and max filter, the points and rank needed per league index, and ranked
 * scores with the player's own entry.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class LeagueFilter
    {
        /// <summary>
        /// Plain public fields, not properties like the other models.
        /// </summary>
        public int Max;
        public int Min;
    }

    public class LeagueRankCap
    {
        public LeagueRankCap() { }

        public int LeagueIndex { get; set; }

        public int LeaguePointsNeeded { get; set; }

        public int LeagueRank { get; set; }

        public int LeagueRankLevel { get; set; }
    }

    public class LeagueScore
    {
        public LeagueScore()
        {

        }

        public int Position { get; set; }
        public CompactPlayer Player { get; set; }
    }

    public class LeagueStatistics
    {
        /// <summary>
        /// LeagueScores starts as an empty list, so it is not null unless it is replaced.
        /// </summary>
        public LeagueStatistics()
        {
            this.LeagueScores = new List<LeagueScore>();
        }

        public LeagueScore PlayerScore { get; set; }
        public List<LeagueScore> LeagueScores { get; set; }
    }
}
