/*
 * Highscore tied to an event and its pool.
 */
namespace RaceCentral.Azure.Models
{
    public class EventHighscoreData : BaseHighscore
    {
        public EventHighscoreData()
        {

        }

        public string EventId { get; set; }

        public string EventPoolId { get; set; }
    }
}
