/*
 * Team roles Creator, Administrator, Normal and Invited, numbered zero through three.
 */
namespace RaceCentral.Azure.Models
{
    public enum TeamRole
    {
        Creator = 0,
        Administrator = 1,
        Normal = 2,
        Invited = 3
    }
}
