namespace RaceCentral.Azure.Models
{
    /// <summary>
    /// The server's car classes (cup entry limits). Same names and numbers as
    /// RaceCentral.Enums.CarPerformance without None; PlayerProgression.GetEnumPerformance converts.
    /// </summary>
    public enum CarPerformance
    {
        C = 0,
        B = 1,
        A = 2,
        S = 3
    }
}
