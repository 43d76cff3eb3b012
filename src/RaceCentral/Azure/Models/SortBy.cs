/*
 * Two sort keys, best lap or total, where BestLap is zero and so is the default.
 */
namespace RaceCentral.Azure.Models
{
    public enum SortBy
    {
        BestLap = 0,
        Total = 1
    }
}
