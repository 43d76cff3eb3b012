/*
 * MyTrack extended with player totals, wins and losses, votes, and whether the track was in an
 * event or cup.
 */
namespace RaceCentral.Azure.Models
{
    public class MyTrackStatistics : MyTrack
    {
        public MyTrackStatistics()
        {

        }

        public int TotalPlayers { get; set; }

        public int Wins { get; set; }

        public int Loses { get; set; }

        public bool WasInEvent { get; set; }

        public bool WasInCup { get; set; }

        public int TotalVotes { get; set; }

        public int MaxVotes { get; set; }
    }
}
