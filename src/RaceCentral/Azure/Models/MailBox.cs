/*
 * Mailbox contents grouped by kind: server messages, cup and event results, and track rewards.
 */
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
    public class Mailbox
    {
        public Mailbox()
        {

        }

        public List<ServerMessageData> ServerMessages { get; set; }
        public List<CupResultData> CupResults { get; set; }
        public List<EventResultData> EventResults { get; set; }
        public List<RewardData> MyTracksRewards { get; set; }
    }

    public static class ModelExtensionMethods
    {
        /// <summary>
        /// Returns null for a null error or an empty message; otherwise the message is read as JSON
        /// of a BadRequest and its Message is returned.
        /// </summary>
        public static string ToNiceFormat(this Bellaria.Azure.Error err)
        {
            string niceFormat = null;
            if (err != null && !string.IsNullOrEmpty(err.Message))
            {
                var obj = Bellaria.Serialization.JSON.DeserializeObject<Bellaria.Azure.BadRequest>(err.Message);
                niceFormat = obj.Message;
            }
            return niceFormat;
        }
    }
}
