/*
 * Highscore tied to a cup and its pool.
 */
namespace RaceCentral.Azure.Models
{
    public class CupHighscoreData : BaseHighscore
    {
        public CupHighscoreData()
        {

        }

        public string CupId { get; set; }

        public string CupPoolId { get; set; }
    }
}
