/*
 * Holds an event's participant count and its top highscores, and separately one event outcome for
 * the mailbox with position, time and reward.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class EventStatistics
    {
        public EventStatistics()
        {

        }

        public int Participants { get; set; }

        public List<BaseHighscore> TopScores { get; set; }
    }

    public class EventResultData
    {
        public EventResultData()
        {

        }

        public string Name { get; set; }

        public int Position { get; set; }

        public float Time { get; set; }

        public RewardData RewardData { get; set; }
    }
}
