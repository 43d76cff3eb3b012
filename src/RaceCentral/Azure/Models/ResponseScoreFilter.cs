/*
 * Score query options: sort order, filter, a limit, a nullable offset and friend ids.
 */
namespace RaceCentral.Azure.Models
{
	public class ResponseScoreFilter
	{
		public ResponseScoreFilter () { }

		public SortBy SortBy { get; set; }
		public FilterBy FilterBy { get; set; }
		public int Limit { get; set; }
		public int? Offset { get; set; }
		public string[] FriendIds { get; set; }
	}
}
