/*
 * Team visibility levels, where Public is zero and so is the default for an unset value.
 */
namespace RaceCentral.Azure.Models
{
    public enum TeamVisibility
    {
        Public = 0,
        InviteOnly = 1,
        Hidden = 2
    }
}
