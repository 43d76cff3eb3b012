namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// A challenge's objective as the server sends it; the client reads no particular value.
    /// </summary>
    public enum ChallengeObjective
    {
    }
}
