/*
 * Read-side wrapper over a RaceCentralConfig. The constructor parses the comma-separated reward,
 * multiplier and name strings into arrays once, while the scalar settings are read through the
 * wrapped config on each access. As a result, later changes to the wrapped config's scalar values
 * show up here, but changes to its list strings take effect only when a new wrapper is built. Only
 * part of the config is exposed; server state, start balances and several other settings have no
 * getter here.
 */
namespace RaceCentral.Azure.Models
{
	public class RaceCentralConfigData
	{
		/// <summary>
		/// Must be non-null, because every pass-through getter below dereferences it on each call.
		/// </summary>
		private RaceCentralConfig config;

		/// <summary>
		/// A null conf throws a NullReferenceException on the first conf access, before any
		/// property is set. How an empty or malformed list string is handled is decided by the
		/// Bellaria.Utilities helpers, not here.
		/// </summary>
		public RaceCentralConfigData ( RaceCentralConfig conf )
		{
			config = conf;
			// Each list string is passed with ',' as the separator and converted to the element
			// type given as the type argument: float for this one and int for the rest, apart from
			// the names.
			TourTimeMultipliers        = Bellaria.Utilities.GetArrayFromCommaSeparated<float> ( conf.TourTimeMultipliers, ',' );
			TourRewardCoins            = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourRewardCoins, ',' );
			TourRewardExperiences      = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourRewardExperiences, ',' );
			TourRewardLeaguePoints     = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourRewardLeaguePoints, ',' );
			TourFinishRewardCoins      = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourFinishRewardCoins, ',' );
			TourFinishRewardExperiences = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourFinishRewardExperiences, ',' );
			TourFinishRewardLeaguePoints = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.TourFinishRewardLeaguePoints, ',' );
			// Unlike the other calls, the names list uses the list helper with no separator
			// argument, and its result is stored in a string array property.
			RandomNames = Bellaria.Utilities.GetListFromCommaSeparated ( conf.RandomNames );
			CupRewardLeaguePoints = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.CupRewardLeaguePoints, ',' );
			CupRewardExperiences = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.CupRewardExperiences, ',' );
			CupRewardCoins             = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.CupRewardCoins, ',' );
			EventRewardLeaguePoints = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.EventRewardLeaguePoints, ',' );
			EventRewardExperiences = Bellaria.Utilities.GetArrayFromCommaSeparated<int> ( conf.EventRewardExperiences, ',' );
		}

		/// <summary>
		/// Pass-through getters like this one read the wrapped config each time, so they return its
		/// current value rather than the value at construction.
		/// </summary>
		public float CarPriceMultiplier      { get { return config.CarPriceMultiplier; } }
		public float CarUpgradePriceMultiplier { get { return config.CarUpgradePriceMultiplier; } }
		public float IapCoinAmountMultiplier   { get { return config.IapCoinAmountMultiplier; } }
		public float IapTicketAmountMultiplier { get { return config.IapTicketAmountMultiplier; } }

		/// <summary>
		/// Private setters mean only the constructor assigns these arrays. The getter returns the
		/// stored array reference itself, so a caller that writes an element changes what later
		/// callers see.
		/// </summary>
		public float[] TourTimeMultipliers     { get; private set; }
		public int[] TourRewardCoins           { get; private set; }
		public int[] TourRewardExperiences     { get; private set; }
		public int[] TourRewardLeaguePoints    { get; private set; }
		public int[] TourFinishRewardCoins     { get; private set; }
		public int[] TourFinishRewardExperiences { get; private set; }
		public int[] TourFinishRewardLeaguePoints { get; private set; }
		public int TourRetryFee                { get { return config.TourRetryFee; } }
		public string[] RandomNames            { get; private set; }
		public int[] CupRewardLeaguePoints     { get; private set; }
		public int[] CupRewardCoins            { get; private set; }
		public int[] CupRewardExperiences      { get; private set; }
		public int EventRentFee                { get { return config.EventRentFee; } }
		public int EventRetryFee               { get { return config.EventRetryFee; } }
		public int EventMaxParticipants        { get { return config.EventMaxParticipants; } }
		public int[] EventRewardLeaguePoints   { get; private set; }
		public int[] EventRewardExperiences    { get; private set; }

		public int MapExpirationDays { get { return config.MapExpirationDays; } }
		public int NickNameChangesAllowed { get { return config.NickNameChangesAllowed; } }
		public int TourLeavePriceLeaguePoints { get { return config.TourLeavePriceLeaguePoints; } }
		public int CupUnlockLevel             { get { return config.CupUnlockLevel; } }
		public int EventUnlockLevel           { get { return config.EventUnlockLevel; } }
		public int TrackEditorUnlockLevel     { get { return config.TrackEditorUnlockLevel; } }
		public int CupMaxParticipants             { get { return config.CupMaxParticipants; } }
		public int CupRetryFee                    { get { return config.CupRetryFee; } }
		public float CupExperienceMultiplier      { get { return config.CupExperienceMultiplier; } }
		public float EventExperienceMultiplier { get { return config.EventExperienceMultiplier; } }
	}
}
