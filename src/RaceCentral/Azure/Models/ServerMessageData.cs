/*
 * Server message with a title, body text and an extra data string.
 */
namespace RaceCentral.Azure.Models
{
	public class ServerMessageData
	{
		public ServerMessageData () { }

		public string Title { get; set; }
		public string Text { get; set; }
		public string OptionalData { get; set; }
	}
}
