/*
 * Two track surfaces, where Asphalt is zero and so is the default value.
 */
namespace RaceCentral.Azure.Models
{
    public enum TrackType
    {
        Asphalt = 0,
        Gravel = 1
    }
}
