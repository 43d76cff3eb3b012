/*
 * Score categories, where explicit values keep each member's number fixed even if members are
 * reordered.
 */
namespace RaceCentral.Azure.Models
{
    public enum ScoreType
    {
        Tour = 0,
        Cup = 1,
        Event = 2,
        TargetTime = 3,
        MyTracks = 4
    }
}
