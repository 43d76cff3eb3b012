/*
 * Account data sent to register and log in, also returned by registration and saved locally, with
 * client version numbers and a server URL.
 */
namespace Bellaria.Azure
{
    public class AuthRequest : IVersioned
    {
        public string UserId { get; set; }
        public string Password { get; set; }

        public string Email { get; set; }
        public bool IsMobile { get; set; }
        public string Platform { get; set; }

        public string ApiVersion { get; set; }
        public int LoginVersion { get; set; }
        public string ServerUrl { get; set; }
    }
}
