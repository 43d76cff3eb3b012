/*
 * Flat server configuration: server state, price and purchase multipliers, fees, participant
 * limits, expiry and session settings, start balances, unlock levels and reward tables. Tables and
 * lists are stored as single comma-separated strings. RaceCentralConfigData parses the tour, cup
 * and event reward strings and the names string into arrays once, when it is constructed; it reads
 * the scalar settings from this object on every access.
 */
namespace RaceCentral.Azure.Models
{
	public class RaceCentralConfig
	{
		public RaceCentralConfig () { }

		public ServerState ServerState { get; set; }
		public float CarPriceMultiplier { get; set; }
		public float CarUpgradePriceMultiplier { get; set; }
		public float IapCoinAmountMultiplier { get; set; }
		public float IapTicketAmountMultiplier { get; set; }
		/// <summary>
		/// RaceCentralConfigData parses this string as comma-separated floats; the other tour, cup
		/// and event reward strings it parses are read as ints.
		/// </summary>
		public string TourTimeMultipliers { get; set; }
		public string TourRewardCoins { get; set; }
		public string TourRewardExperiences { get; set; }
		public string TourRewardLeaguePoints { get; set; }
		public string TourFinishRewardCoins { get; set; }
		public string TourFinishRewardExperiences { get; set; }
		public string TourFinishRewardLeaguePoints { get; set; }
		public int TourLeavePriceLeaguePoints { get; set; }
		public int TourRetryFee { get; set; }
		/// <summary>
		/// RaceCentralConfigData splits this into names with the list helper and stores the result
		/// as a string array.
		/// </summary>
		public string RandomNames { get; set; }
		public string CupRewardLeaguePoints { get; set; }
		public string CupRewardCoins { get; set; }
		public string CupRewardExperiences { get; set; }
		public int CupMaxParticipants { get; set; }
		public int CupRetryFee { get; set; }
		public float CupExperienceMultiplier { get; set; }
		public string EventRewardLeaguePoints { get; set; }
		public string EventRewardCards { get; set; }
		public string EventRewardExperiences { get; set; }
		public int EventRentFee { get; set; }
		public int EventRetryFee { get; set; }
		public int EventMaxParticipants { get; set; }
		public float EventExperienceMultiplier { get; set; }
		public string ValidBlocks { get; set; }
		public int TicketExpirationMins { get; set; }
		public int MapExpirationDays { get; set; }
		public int NickNameChangesAllowed { get; set; }
		public int LeaguePoolMaxSize { get; set; }
		public int MaxPlayerPublicMaps { get; set; }
		public int StartCoins { get; set; }
		public int StartTickets { get; set; }
		public int EventLengthHours { get; set; }
		public int EventSessionLengthSeconds { get; set; }
		public int CupUnlockLevel { get; set; }
		public int EventUnlockLevel { get; set; }
		public int TrackEditorUnlockLevel { get; set; }
	}
}
