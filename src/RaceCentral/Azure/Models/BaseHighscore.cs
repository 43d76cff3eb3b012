/*
 * Highscore record from the server: the player and vehicle used on a map, with best lap and total
 * as floats.
 */
namespace RaceCentral.Azure.Models
{
    public class BaseHighscore
    {
        public BaseHighscore()
        {

        }

        public string Id { get; set; }

        public string MapId { get; set; }

        public CompactPlayer Player { get; set; }

        public VehicleData VehicleData { get; set; }

        public float BestLap { get; set; }

        public float Total { get; set; }
    }
}
