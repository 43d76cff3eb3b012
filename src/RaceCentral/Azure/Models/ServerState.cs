/*
 * Server states, where Default is zero and so is the enum's default value.
 */
namespace RaceCentral.Azure.Models
{
    public enum ServerState
    {
        Default = 0,
        Maintenance = 1,
        Debug = 2,
        RequireUpdate = 3,
    }
}
