/// <summary>
/// Reward tiers of a tour race that count as a win or a semi win; the values are the tier numbers.
/// </summary>
public enum TourWinTier
{
    Win = 0,
    Semi = 1
}
