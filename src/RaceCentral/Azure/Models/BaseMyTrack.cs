/*
 * Pairs a player's map with the slot number it occupies.
 */
namespace RaceCentral.Azure.Models
{
    public class BaseMyTrack
    {
        public BaseMyTrack()
        {

        }

        public MapData MapData { get; set; }

        public int Slot { get; set; }
    }
}
