namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// Scores of all players, or of the player's league only.
    /// </summary>
    public enum FilterBy
    {
        Global = 0,
        League = 1
    }
}
