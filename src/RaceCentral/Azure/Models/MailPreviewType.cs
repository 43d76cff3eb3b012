/*
 * Kinds of mail preview, each pinned to an explicit integer value.
 */
namespace RaceCentral.Azure.Models
{
    public enum MailPreviewType
    {
        Challenge = 0,
        Message = 1,
        CupResult = 2,
        ServerMessage = 3
    }
}
