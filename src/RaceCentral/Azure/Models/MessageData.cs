/*
 * Message from a sender player, with a title, text and optional extra data as a string.
 */
namespace RaceCentral.Azure.Models
{
    public class MessageData
    {
        public MessageData()
        {

        }

        public string Id { get; set; }

        public Player Sender { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string OptionalData { get; set; }
    }
}
