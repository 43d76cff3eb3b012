/*
 * Connects the game to Google Play sign-in, achievements and one leaderboard, wrapping
 * GooglePlayConnection and GooglePlayManager behind a scene singleton. Connect attaches a handler
 * to the connection result event and then starts sign-in. That handler sets the shared
 * Authenticated flag and stores a status in PlayerPrefs under "ConnectedToServices": 1 after
 * success, 2 after a cancel or a manual disconnect. The public methods, such as UnlockAchievement,
 * InsertToLeaderboards and the UI calls, forward to private helpers. The unlock, submit and UI
 * helpers return early unless Authenticated is true, so nothing reaches the service before a
 * successful connection result.
 */
using UnityEngine;

namespace Bellaria.GameServices
{
	public class BellariaGameService : MonoBehaviour
	{
		/// <summary>
		/// Each of the 27 members has its own case in UnlockAchievement, which pairs it with one ID
		/// constant below. A new member needs both a constant and a case, or the default branch
		/// ignores it without logging anything.
		/// </summary>
		public enum AchievementType
		{
			RookieRacer,
			MasterMotorist,
			ConqueringContestant,
			BOBTheBuilder,
			TracksTracksTracks,
			TrackMania,
			RankingUp,
			GiganticGarage,
			Aspirant,
			Challenger,
			Champion,
			ImpressedYourMom,
			MakingDaddyPround,
			LocalNewsHeadline,
			LeaguePointRanking,
			BossEugineer,
			BossCaptainSlow,
			BossPriussian,
			BossMerc,
			BossCount,
			BossIceman,
			ClassA,
			ClassB,
			ClassC,
			ClassS,
			TrackPublished,
			AllTrackSlotsOpen
		}

		private static BellariaGameService _instance;

		/// <summary>
		/// Finds the first active BellariaGameService in the loaded scenes and caches it. While
		/// none exists it returns null and repeats the scene search on every access.
		/// </summary>
		public static BellariaGameService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<BellariaGameService>();
				}
			
				return _instance;
			}
		}

		/// <summary>
		/// Set true only in ActionConnectionResultReceived on success and reset to false by
		/// Disconnect. The unlock, leaderboard and UI helpers all test it first.
		/// </summary>
		public bool Authenticated = false;
	
		//ACHIEVEMENTS
		public const string ACHIEVEMENT_ROOKIE_RACER = "<ACHIEVEMENT_ROOKIE_RACER_ID>";
		/// <summary>
		/// These ID strings are passed unchanged to GooglePlayManager.UnlockAchievementById, either
		/// through the UnlockAchievement switch or through OpenAchievement.
		/// </summary>
		public const string ACHIEVEMENT_MASTER_MOTORIST = "<ACHIEVEMENT_MASTER_MOTORIST_ID>";
		public const string ACHIEVEMENT_CONQUERING_CONTESTANT = "<ACHIEVEMENT_CONQUERING_CONTESTANT_ID>";
		public const string ACHIEVEMENT_B_O_B_THE_BUILDER = "<ACHIEVEMENT_B_O_B_THE_BUILDER_ID>";
		public const string ACHIEVEMENT_TRACKS_TRACKS_TRACKS = "<ACHIEVEMENT_TRACKS_TRACKS_TRACKS_ID>";
		public const string ACHIEVEMENT_TRACK_MANIA = "<ACHIEVEMENT_TRACK_MANIA_ID>";
		public const string ACHIEVEMENT_RANKING_UP = "<ACHIEVEMENT_RANKING_UP_ID>";
		public const string ACHIEVEMENT_GIGANTIC_GARAGE = "<ACHIEVEMENT_GIGANTIC_GARAGE_ID>";
		public const string ACHIEVEMENT_ASPIRANT = "<ACHIEVEMENT_ASPIRANT_ID>";
		public const string ACHIEVEMENT_CHALLENGER = "<ACHIEVEMENT_CHALLENGER_ID>";
		public const string ACHIEVEMENT_CHAMPION = "<ACHIEVEMENT_CHAMPION_ID>";
		public const string ACHIEVEMENT_IMPRESSED_YOUR_MOM = "<ACHIEVEMENT_IMPRESSED_YOUR_MOM_ID>";
		public const string ACHIEVEMENT_MAKING_DADDY_PROUD = "<ACHIEVEMENT_MAKING_DADDY_PROUD_ID>";
		public const string ACHIEVEMENT_LOCAL_NEWS_HEADLINE = "<ACHIEVEMENT_LOCAL_NEWS_HEADLINE_ID>";
		public const string ACHIEVEMENT_TRACK_PUBLISHED = "<ACHIEVEMENT_TRACK_PUBLISHED_ID>";
		public const string ACHIEVEMENT_ALL_TRACKSLOTS_OPEN = "<ACHIEVEMENT_ALL_TRACKSLOTS_OPEN_ID>";
		public const string ACHIEVEMENT_LEAGUE_POINT_RANKING = "<ACHIEVEMENT_LEAGUE_POINT_RANKING_ID>";

		public const string ACHIEVEMENT_BOSS_EUGINEER = "<ACHIEVEMENT_BOSS_EUGINEER_ID>";
		public const string ACHIEVEMENT_BOSS_CAPTAIN_SLOW = "<ACHIEVEMENT_BOSS_CAPTAIN_SLOW_ID>";
		public const string ACHIEVEMENT_BOSS_PRIUSSIAN = "<ACHIEVEMENT_BOSS_PRIUSSIAN_ID>";
		public const string ACHIEVEMENT_BOSS_MERC = "<ACHIEVEMENT_BOSS_MERC_ID>";
		public const string ACHIEVEMENT_BOSS_COUNT = "<ACHIEVEMENT_BOSS_COUNT_ID>";
		public const string ACHIEVEMENT_BOSS_ICEMAN = "<ACHIEVEMENT_BOSS_ICEMAN_ID>";

		public const string ACHIEVEMENT_CLASS_A = "<ACHIEVEMENT_CLASS_A_ID>";
		public const string ACHIEVEMENT_CLASS_B = "<ACHIEVEMENT_CLASS_B_ID>";
		public const string ACHIEVEMENT_CLASS_C = "<ACHIEVEMENT_CLASS_C_ID>";
		public const string ACHIEVEMENT_CLASS_S = "<ACHIEVEMENT_CLASS_S_ID>";


		//Leaderboard
		public const string LEADERBOARD_LEAGUE_POINT_RANKING = "<LEADERBOARD_LEAGUE_POINT_RANKING_ID>";


		//OTHER
		public void ConnectToServiceByButton()
		{
			Debug.Log ("Connecting to service by button");
			// Works as a toggle: a signed-in player is disconnected, otherwise sign-in starts.
			// Unlike ConnectToService it ignores the stored status, so a player who opted out
			// (status 2) can sign in again, and a success overwrites the status with 1.
			if (Authenticated) {
				DisconnectFromService ();
			} else {
				Connect ();
			}
		}

		public void ConnectToService()
		{
			Debug.Log ("Connecting to service");
			// PlayerPrefs.GetInt returns 0 when the key was never written, so a first launch
			// connects. Only status 2, written after a cancel or a manual disconnect, stops this
			// automatic attempt.
			int connectStatus = PlayerPrefs.GetInt ("ConnectedToServices");
			if (connectStatus == 2) {
				return;
			}
			Connect ();
		}
	
		public void DisconnectFromService()
		{
			Disconnect ();
		}
	
		public void DisplayAchievements () 
		{
			ShowAchievements ();
		}
	
		/// <summary>
		/// The int score widens to long for IncreaseLeaderboard, which submits it to the league
		/// point leaderboard. Nothing is sent unless the player is both authenticated and
		/// connected.
		/// </summary>
		public void InsertToLeaderboards(int score)
		{
			IncreaseLeaderboard (score);
		}

		public void OpenAchievement (string id) {
			// Unlocks by a raw ID string instead of an AchievementType. The Authenticated and
			// connection checks happen inside UnlockAchievementById.
			UnlockAchievementById (id);
		}

		public void UnlockAchievement (AchievementType type)
		{
			if (!Authenticated) {
				return;
			}

			switch (type) {
			case AchievementType.RookieRacer:
				UnlockAchievementById (ACHIEVEMENT_ROOKIE_RACER);
				break;
			case AchievementType.MasterMotorist:
				UnlockAchievementById (ACHIEVEMENT_MASTER_MOTORIST);
				break;
			case AchievementType.ConqueringContestant:
				UnlockAchievementById (ACHIEVEMENT_CONQUERING_CONTESTANT);
				break;
			case AchievementType.BOBTheBuilder:
				UnlockAchievementById (ACHIEVEMENT_B_O_B_THE_BUILDER);
				break;
			case AchievementType.TracksTracksTracks:
				UnlockAchievementById (ACHIEVEMENT_TRACKS_TRACKS_TRACKS);
				break;
			case AchievementType.TrackMania:
				UnlockAchievementById (ACHIEVEMENT_TRACK_MANIA);
				break;
			case AchievementType.RankingUp:
				UnlockAchievementById (ACHIEVEMENT_RANKING_UP);
				break;
			case AchievementType.GiganticGarage:
				UnlockAchievementById (ACHIEVEMENT_GIGANTIC_GARAGE);
				break;
			case AchievementType.Aspirant:
				UnlockAchievementById (ACHIEVEMENT_ASPIRANT);
				break;
			case AchievementType.Challenger:
				UnlockAchievementById (ACHIEVEMENT_CHALLENGER);
				break;
			case AchievementType.Champion:
				UnlockAchievementById (ACHIEVEMENT_CHAMPION);
				break;
			case AchievementType.ImpressedYourMom:
				UnlockAchievementById (ACHIEVEMENT_IMPRESSED_YOUR_MOM);
				break;
			case AchievementType.MakingDaddyPround:
				UnlockAchievementById (ACHIEVEMENT_MAKING_DADDY_PROUD);
				break;
			case AchievementType.LocalNewsHeadline:
				UnlockAchievementById (ACHIEVEMENT_LOCAL_NEWS_HEADLINE);
				break;
			case AchievementType.LeaguePointRanking:
				UnlockAchievementById (ACHIEVEMENT_LEAGUE_POINT_RANKING);
				break;
			case AchievementType.BossEugineer:
				UnlockAchievementById (ACHIEVEMENT_BOSS_EUGINEER);
				break;
			case AchievementType.BossCaptainSlow:
				UnlockAchievementById (ACHIEVEMENT_BOSS_CAPTAIN_SLOW);
				break;
			case AchievementType.BossPriussian:
				UnlockAchievementById (ACHIEVEMENT_BOSS_PRIUSSIAN);
				break;
			case AchievementType.BossMerc:
				UnlockAchievementById (ACHIEVEMENT_BOSS_MERC);
				break;
			case AchievementType.BossCount:
				UnlockAchievementById (ACHIEVEMENT_BOSS_COUNT);
				break;
			case AchievementType.BossIceman:
				UnlockAchievementById (ACHIEVEMENT_BOSS_ICEMAN);
				break;
			case AchievementType.ClassA:
				UnlockAchievementById (ACHIEVEMENT_CLASS_A);
				break;
			case AchievementType.ClassB:
				UnlockAchievementById (ACHIEVEMENT_CLASS_B);
				break;
			case AchievementType.ClassC:
				UnlockAchievementById (ACHIEVEMENT_CLASS_C);
				break;
			case AchievementType.ClassS:
				UnlockAchievementById (ACHIEVEMENT_CLASS_S);
				break;
			case AchievementType.TrackPublished:
				UnlockAchievementById (ACHIEVEMENT_TRACK_PUBLISHED);
				break;
			case AchievementType.AllTrackSlotsOpen:
				UnlockAchievementById (ACHIEVEMENT_ALL_TRACKSLOTS_OPEN);
				break;
			// Reached only by values outside the declared members, for example a cast integer such
			// as (AchievementType)99.
			default:
				break;
			}
		}
	
		public void ShowServiceAchievementsUI()
		{
			ShowAchievements ();
		}
	
		public void ShowServiceLeaderboardsUI()
		{
			ShowLeaderboard ();
		}
	
		private void IncreaseLeaderboard(long score)
		{
			if (!Authenticated) {
				return;
			}

			// Both the flag and the live connection state must hold. If the connection has dropped
			// while Authenticated is still true, the score is skipped and is not kept for a later
			// attempt.
			if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
				GooglePlayManager.Instance.SubmitScoreById (LEADERBOARD_LEAGUE_POINT_RANKING, score);
			}
		}
	
		private void UnlockAchievementById(string id)
		{
			if (!Authenticated) {
				return;
			}

			if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
				GooglePlayManager.Instance.UnlockAchievementById (id);
			}
		}
		
		private void ShowAchievements()
		{
			if (!Authenticated) {
				return;
			}

			// Unlike the submit and unlock helpers, this checks only Authenticated and not
			// GooglePlayConnection.State before opening the UI.
			GooglePlayManager.Instance.ShowAchievementsUI();
		}
	
		private void ShowLeaderboard()
		{
			if (!Authenticated) {
				return;
			}

			GooglePlayManager.Instance.ShowLeaderBoardsUI();
		}
	
		private void Connect()
		{
			if (Authenticated) {
				return;
			}

			// The handler is attached before Connect is called so that the result event is caught.
			// Authenticated stays false until the result reaches ActionConnectionResultReceived,
			// so calls made before then are still ignored.
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			Debug.Log("Connecting.......");
			GooglePlayConnection.Instance.Connect ();
		}
	
		private void Disconnect()
		{
			if (!Authenticated) {
				return;
			}

			// Ends the session and clears the default account, then detaches the result handler,
			// resets the flag and saves status 2. From then on ConnectToService skips automatic
			// sign-in until a button sign-in succeeds.
			GooglePlayConnection.Instance.Disconnect ();
			GooglePlusAPI.Instance.ClearDefaultAccount ();
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
			Authenticated = false;
			PlayerPrefs.SetInt ("ConnectedToServices", 2);
			PlayerPrefs.Save();
		}
	
		private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
			// A success saves status 1 and sets Authenticated, which lets the unlock, leaderboard
			// and UI helpers through.
			if(result.IsSuccess) {
				Debug.Log ("Connected!");
				PlayerPrefs.SetInt ("ConnectedToServices", 1);
				PlayerPrefs.Save();
				Authenticated = true;
			} else {
				Debug.Log("Cnnection failed with code: " + result.code.ToString());
				// Only CANCELED changes the stored status, setting it to 2, so a cancelled sign-in
				// counts like a manual disconnect. Every other code is only logged, leaving the
				// status as it was, so ConnectToService tries again on its next call unless the
				// status was already 2.
				switch(result.code) {
					case GP_ConnectionResultCode.CANCELED:
						PlayerPrefs.SetInt ("ConnectedToServices", 2);
						PlayerPrefs.Save();
						break;
					case GP_ConnectionResultCode.DATE_INVALID:
						break;
					case GP_ConnectionResultCode.DEVELOPER_ERROR:
						break;
					case GP_ConnectionResultCode.DRIVE_EXTERNAL_STORAGE_REQUIRED:
						break;
					case GP_ConnectionResultCode.INTERNAL_ERROR:
						break;
					case GP_ConnectionResultCode.INTERRUPTED:
						break;
					case GP_ConnectionResultCode.INVALID_ACCOUNT:
						break;
					case GP_ConnectionResultCode.LICENSE_CHECK_FAILED:
						break;
					case GP_ConnectionResultCode.NETWORK_ERROR:
						break;
					case GP_ConnectionResultCode.RESOLUTION_REQUIRED:
						break;
					case GP_ConnectionResultCode.SERVICE_DISABLED:
						break;
					case GP_ConnectionResultCode.SERVICE_INVALID:
						break;
					case GP_ConnectionResultCode.SERVICE_MISSING:
						break;
					case GP_ConnectionResultCode.SERVICE_VERSION_UPDATE_REQUIRED:
						break;
					case GP_ConnectionResultCode.SIGN_IN_REQUIRED:
						break;
					case GP_ConnectionResultCode.SUCCESS:
						break;
					case GP_ConnectionResultCode.TIMEOUT:
						break;
					default:
						break;
				}
			}
		
		}
	}
}
