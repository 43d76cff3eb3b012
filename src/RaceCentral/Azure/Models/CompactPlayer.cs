/*
 * Lightweight player summary carried in highscores, previews and league scores: ids, nickname,
 * league points, country and avatar codes.
 */
namespace RaceCentral.Azure.Models
{
    public class CompactPlayer
    {
        public CompactPlayer()
        {

        }

        public string Id { get; set; }

        public string Nickname { get; set; }

        public int LeaguePoints { get; set; }

        public string FacebookId { get; set; }

        public string CountryCode { get; set; }

        public string AvatarCode { get; set; }
    }
}
