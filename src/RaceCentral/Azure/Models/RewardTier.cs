/*
 * Four reward tiers, First through Fourth, numbered zero to three.
 */
namespace RaceCentral.Azure.Models
{
    public enum RewardTier
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3
    }
}
