/*
 * Tour map kinds Default, Silver and Premium, holding the values zero to two.
 */
namespace RaceCentral.Azure.Models
{
    public enum TourMapType
    {
        Default = 0,
        Silver = 1,
        Premium = 2
    }
}
