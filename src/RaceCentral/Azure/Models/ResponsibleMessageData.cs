/*
 * Message data extended with the receiving player as a full Player record.
 */
namespace RaceCentral.Azure.Models
{
	public class ResponsibleMessageData : MessageData
	{
		public ResponsibleMessageData () { }

		public Player Receiver { get; set; }
	}
}
