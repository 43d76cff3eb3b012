/*
 * Map as it is shown in a list, with its creator, score and completion flag.
 */
namespace RaceCentral.Azure.Models
{
    public class MapPreview
    {
        public MapPreview()
        {

        }

        public bool IsCompleted { get; set; }

        public MapData MapData { get; set; }

        public CompactPlayer Creator { get; set; }

        public int Score { get; set; }
    }
}
