/*
 * Login reply data: auth token sent as a header, user ids, server address.
 */
namespace Bellaria.Azure
{
    public class MobileAppUser
    {
        public string AuthenticationToken { get; set; }
        public string UserId { get; set; }
        public string SignalrId { get; set; }
        public string ServerUrl {get;set;}
    }
}
