/*
 * Shape of an error reply body whose Message is shown in popups.
 */
namespace Bellaria.Azure
{
    public class BadRequest
    {
        public string Message { get; set; }
    }
}
