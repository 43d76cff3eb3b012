namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// The kind of a ghost as the server sends it; the client reads no particular value.
    /// </summary>
    public enum GhostType
    {
    }
}
