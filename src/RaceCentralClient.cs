using BestHTTP.SignalR;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Facebook;
using Bellaria.GhostSystem;
using Bellaria.Localization;
using RaceCentral;
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using CarPerformance = RaceCentral.Enums.CarPerformance;
using RaceCentral.System;
using RaceCentral.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Client side code the behaves as interface to server side API calls.
/// </summary>
public class RaceCentralClient : MonoBehaviour
{
    /// <summary>
    /// Relative endpoint paths. They are joined to extra path segments below, for example
    /// PLAYER_API + MAILBOX_API gives "player/mailbox/".
    /// </summary>
    private const string PLAYER_API = "player/";
    private const string PLAYER_UPDATESTATS_API = "player/updatestats/";
    private const string VEHICLE_API = "vehicle/";
    private const string ERROR_API = "error/";
    private const string FACEBOOK_API = "facebook/";
    private const string MAP_API = "map/";
    private const string PREVIEW_API = "preview/";
    private const string GRAVE_PREVIEW_API = "gravepreview/";
    private const string ICE_PREVIEW_API = "icepreview/";
    private const string HIGHSCORE_API = "highscore/";
    private const string GHOST_API = "ghost/";
    private const string RATING_API = "rating/";
    private const string LEAGUE_API = "league/";
    private const string TOUR_API = "tour/";
    private const string CUP_API = "cup/";
    private const string EVENT_API = "event/";
    private const string GAMEDATA_API = "gamedata/";
    private const string TEAM_API = "team/";
    private const string NOTIFICATION_API = "notification/";
    private const string CHALLENGE_API = "challenge/";
    private const string MAILBOX_API = "mailbox/";
    private const string CUPRESULT_API = "cupresult/";
    private const string REWARD_API = "reward/";

    /// <summary>
    /// After this time of connection failure, show popup about problem.
    /// </summary>
    private const float TIME_OUT = 6f;

    private static RaceCentralClient _instance;
    public bool IsDebug;
    public static event PlayerUpdateEventHandler OnPlayerUpdateEvent;
    public static event MultiplierUpdateEventHandler OnMultiplierUpdateEvent;
    /// <summary>
    /// Seconds of unscaled time since the connection was last seen closed or reconnecting. It is
    /// static, so it is shared by every instance, and it is zeroed only by ResetFlags.
    /// </summary>
    private static float timer = 0f;
    private static bool IsInitialized;
    /// <summary>
    /// True from the start of ConnectionTimer until ResetFlags. It blocks a second timer.
    /// </summary>
    private static bool isProblem = false;

    /// <summary>
    /// A static accessor to instance
    /// </summary>
    public static RaceCentralClient Instance
    {
        get
        {
            if (_instance == null)
            {
                // The instance is resolved lazily from the scene and cached. It stays null if no
                // RaceCentralClient exists in the scene.
                _instance = FindObjectOfType<RaceCentralClient>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Static PlayerApi handlers receive Facebook login, logout and friend-list events. The
        // SignalR handlers below keep CurrentPlayer and the stats cache in sync.
        FacebookUtil.OnUserInfoReady += RaceCentralClient.PlayerApi.ConnectedToFacebook;
        FacebookUtil.OnLogout += RaceCentralClient.PlayerApi.DisconnectFacebook;
        FacebookUtil.OnFriendsReady += RaceCentralClient.PlayerApi.FriendsReady;
        // The connection-state handler is an instance method, because it starts coroutines on this
        // component.
        SignalR.OnConnectionStateChanged += new SignalR.ConnectionStateChanged(ConnectionStateEventHandler);
        SignalR.OnPlayerUpdated += UpdateProfileEventHandler;
        SignalR.OnMultiplierUpdatedEvent += UpdateMultiplierEventHandler;
        SignalR.OnStatsUpdated += StatsUpdatedEventHandler;
    }

    /// <summary>
    /// Is connected to mobileapp?
    /// </summary>
    public static bool IsConnected
    {
        get
        {
            // This reports the MobileApp connection, not the SignalR state tracked by
            // ConnectionStateEventHandler.
            var isConnected = MobileApp.IsMobileAppConnected;
            return isConnected; ;
        }
    }

    /// <summary>
    /// Configurable data received from server
    /// </summary>
    public static RaceCentral.Azure.Models.RaceCentralConfigData Config { get; private set; }
    /// <summary>
    /// RaceCentral player data
    /// </summary>
    public static RaceCentral.Azure.Models.Player CurrentPlayer { get; private set; }

    private static List<string> _friends = new List<string>();
    public static string[] Friends
    {
        // Returns a copy, so callers cannot change the internal list. Each read allocates a new
        // array.
        get { return _friends.ToArray(); }
        private set
        {
            _friends = value.ToList();
        }
    }

    public static void AddFriend(string id)
    {
        // Keeps the list free of duplicates. The check is a linear scan.
        if (!_friends.Contains(id))
        {
            _friends.Add(id);
        }
    }

    /// <summary>
    /// Method for getting the list of friends.
    /// </summary>
    /// <param name="includeSelf">Should the players id be included in the return</param>
    /// <returns>An array of player ids</returns>
    public static string[] GetFriendsList(bool includeSelf = false)
    {
        string[] list;
        var tmpList = new List<String>();
        // With includeSelf the player's own id comes first. CurrentPlayer must be set, or this
        // throws.
        if (includeSelf) { tmpList.Add(RaceCentralClient.CurrentPlayer.Id); }
        foreach (var item in RaceCentralClient.Friends) { tmpList.Add(item); }
        list = tmpList.ToArray();
        return list;
    }

    /// <summary>
    /// Allow player to change nick? Set to false if features are not done yet (or allow only once from server)
    /// </summary>
    public static bool IsNicknameChangeAllowed { get; set; }
    /// <summary>
    /// Latest chosen name from the player. Used for cases where player connects with facebook.
    /// </summary>
    public static string PreviousNickname
    {
        get
        {
            string previousNick = null;
            previousNick = PlayerPrefs.GetString("CHOSEN_NICKNAME");

            // An empty stored string, which PlayerPrefs also returns for a missing key, is
            // normalised to null. Callers only need a null check.
            if (string.IsNullOrEmpty(previousNick))
            {
                previousNick = null;
            }
            return previousNick;

        }
        private set
        {
            // The value is persisted under the same PlayerPrefs key the getter reads, so it
            // survives restarts.
            PlayerPrefs.SetString("CHOSEN_NICKNAME", value);
        }
    }


    public delegate void FriendsReady(string[] friendIds);
    public delegate void MultiplierUpdateEventHandler(MultiplierData value);
    public delegate void PlayerUpdateEventHandler(RaceCentral.Azure.Models.Player value);
    public static event FriendsReady OnFriendsListReady;

    #region Signal r events
    private static void StatsUpdatedEventHandler(string id)
    {
        // Update data for local player data cache (no need for further action)
        // Just check if the transaction exists, if yes, i.e., the stats was not updated a couple seconds ago!
        // This handles the situation when server sends couple of hundred updates in couple of seconds
        if (PlayerProgression.DeliveryCache.Any(x => x.Id == id))
        {
            var transaction = PlayerProgression.DeliveryCache.Find(x => x.Id == id);
            var transactions = PlayerProgression.DeliveryCache.FindAll(x => x.Id == id);
            if (transaction != null)
            {
                // Only the first matching entry is removed. Duplicates with the same id stay until
                // further events arrive for that id.
                PlayerProgression.DeliveryCache.Remove(transaction);
                DataUtils.SavePlayerData();
            }
        }
    }

    private static void UpdateProfileEventHandler(RaceCentral.Azure.Models.Player result)
    {
        // The server copy replaces the local player before listeners are notified, so they read
        // the new CurrentPlayer.
        CurrentPlayer = result;
        if (OnPlayerUpdateEvent != null)
        {
            OnPlayerUpdateEvent(result);

        }
    }
    public static void UpdateMultiplierEventHandler(MultiplierData result)
    {
        if (OnMultiplierUpdateEvent != null)
        {
            OnMultiplierUpdateEvent(result);
        }
    }

    private void ConnectionStateEventHandler(ConnectionStates state)
    {
        if (state == ConnectionStates.Closed)
        {
            // A timer starts only while no problem is being tracked and this GameObject is active.
            // StartCoroutine needs an active object.
            if (isProblem == false && this.gameObject.activeSelf)
            {
                StartCoroutine(ConnectionTimer());
            }
        }
        else if (state == ConnectionStates.Reconnecting)
        {
            if (isProblem == false && this.gameObject.activeSelf)
            {
                StartCoroutine(ConnectionTimer());
            }
        }
        else if (state == ConnectionStates.Connected)
        {
            // Any Connected state cancels the failure timer and clears the flags, even when no
            // problem was recorded.
            Connected();
        }
    }
    #endregion


    /// <summary>
    /// Show  popup about lost connectivity and return everything to initial values.
    /// </summary>
    public static void FailedConnection()
    {
        // Skips the popup and the freeze when the application is not in play mode.
        if (Application.isPlaying)
        {
            // Freezes gameplay while the popup is shown. SoftReset, run by the popup callback,
            // sets timeScale back to 1.
            Time.timeScale = 0f;
            // Errors from the text lookup or the popup are only logged, never rethrown to the
            // SignalR event.
            try
            {
                var text = BellariaLanguageManager.GetText("Popup.Connection.LostConnection");
                PopupManager.ShowNotification(string.Empty, text, PopupType.Error, ConnectionLostCallback, Size.Medium);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// If connected set values to initial values.
    /// </summary>
    private void Connected()
    {
        ResetFlags();
        // Stops a running ConnectionTimer, so a connection that comes back within TIME_OUT never
        // shows the lost-connection popup.
        this.StopAllCoroutines();
        // Time is restored only when the game is not paused by the player, so a reconnect does not
        // unpause gameplay.
        if (GameManager.IsPaused == false)
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// Connection failure counter
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator ConnectionTimer()
    {
        // The flag is set before the first yield, and StartCoroutine runs the body up to that
        // yield at once. So isProblem is already true when ConnectionStateEventHandler returns,
        // and a Closed followed by Reconnecting starts only one timer.
        isProblem = true;
        // The timer counts unscaled seconds, so it still advances while Time.timeScale is 0 from a
        // pause or an earlier failure. At 60 fps each frame adds about 0.0167 s, so the popup
        // fires after roughly 360 frames (6 s).
        while (timer < TIME_OUT)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }
        // Neither the timer nor isProblem is reset here. After a failure no new timer starts until
        // Connected or SoftReset calls ResetFlags.
        FailedConnection();

    }

    /// <summary>
    /// Used at failed connection attempt
    /// </summary>
    private static void ResetFlags()
    {
        isProblem = false;
        timer = 0f;
    }

    /// <summary>
    /// Always ends up in first scene when failed to connect successfully
    /// </summary>
    private static void ConnectionLostCallback()
    {
        // Goes through Instance, so a RaceCentralClient must be present in the scene when the
        // popup is dismissed.
        Instance.SoftReset();
    }

    /// <summary>
    /// Destry every gameobject and reload the game.
    /// </summary>
    public void SoftReset()
    {
        // Time scale is restored first, because FailedConnection left it at 0 and the menu scene
        // must run normally.
        Time.timeScale = 1f;
        // Flags and coroutines are cleared before the scene load, so a pending ConnectionTimer
        // cannot raise another popup during the reset.
        ResetFlags();
        StopAllCoroutines();
        GameManager.IsReset = true;
        GameManager.IsPaused = false;
        GameManager.CurrentWindow = Window.StartMenu;
        GameManager.PreviousWindow = Window.Splash;
        // The selected cup and active event are cleared, so the reloaded menu starts with no cup
        // or event context.
        CupManager.SelectedCup = null;
        EventManager.ActiveEvent = null;
        GameManager.LoadScene(Enums.MENUSCENE, false);

        if (UIDialogManager.instance != null)
        {
            UIDialogManager.instance.CloseAllDialogs();
        }
        if (PopupManager.instance != null)
        {
            PopupManager.instance.CloseAllPopups();
        }
        // SignalR is disconnected last, after the scene load is requested and all dialogs and
        // popups are closed.
        SignalR.Instance.Disconnect();
    }

    /// <summary>
    /// Initialized the player over signalR.
    /// </summary>
    public void Initialize(LoginPlayerResult loginResult)
    {
        // Config is rebuilt from the login result on every call, not only on the first.
        Config = new RaceCentralConfigData(loginResult.RaceCentralConfig);
        // Facebook is initialised at most once: only on the first Initialize, and only if it is
        // not already initialised elsewhere.
        if (IsInitialized == false && FacebookUtil.Initialized == false)
        {
            FacebookUtil.Initialize();
        }
        // The server nickname is stored only when none is saved locally. An earlier locally chosen
        // nickname wins, and DisconnectFacebook restores it later.
        if (string.IsNullOrEmpty(PreviousNickname))
        {
            PreviousNickname = loginResult.Player.Nickname;
        }
        IsNicknameChangeAllowed = loginResult.IsNicknameChangeAllowed;
        CurrentPlayer = loginResult.Player;
        // Team members are merged into the friends list. Friends therefore holds team participant
        // ids as well as Facebook friends, with duplicates skipped by AddFriend.
        if (loginResult.Player.TeamData != null)
        {
            foreach (string s in loginResult.Player.TeamData.TeamParticipantIds)
            {
                AddFriend(s);
            }
        }

        // Set last, so a failure above leaves the client marked as not initialised.
        IsInitialized = true;
    }

    /// <summary>
    /// Send an error message to server
    /// </summary>
    public class UtilApi
    {
        private static void DestroyEverything()
        {
            var goArr = FindObjectsOfType<GameObject>();

            for (int i = 0; i < goArr.Length; i++)
            {
                Destroy(goArr[i]);
            }
        }
        public static void SendError(string message, string optionalInfo)
        {
            // The message is sent with device information. No callback is passed, so the result is
            // not reported back.
            CustomQuery<string, string, DeviceInfo> data = new CustomQuery<string, string, DeviceInfo>(message, optionalInfo, Bellaria.Utilities.GenerateDeviceInfo());
            MobileApp.Instance.Post<CustomQuery<string, string, DeviceInfo>>(ERROR_API, data);
        }
        /// <summary>
        /// Helper method to reset the local stat values.
        /// </summary>
        public static void ResetStats()
        {
            // Delegates to SignalR, not to an HTTP endpoint.
            SignalR.Instance.ResetStats();
        }
    }


    /// <summary>
    /// Map api
    /// </summary>
    public class MapApi
    {
        /// <summary>
        /// Leftover method from previous system
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="callback"></param>
        public static void GetMapCoinsByApi(int slot, System.Action<Result<string>> callback)
        {
            // The slot is sent as a query value.
            var queryString = AzureHelper.QueryBuilder("slot", slot);
            MobileApp.Instance.Get(MAP_API + "getcoins/", queryString, callback);
        }

    }

    /// <summary>
    /// Stats api is subscribed to all SignalR OnStatUpdated-events in SignalR->OnStartMethod.
    /// </summary>
    public class StatsApi
    {
        public void UpdateStats(StatsTransaction statsChange, StatsChangeType changeType, Item currencyType = Item.Default)
        {
            // Stats changes go over SignalR. The result comes back through the OnStatsUpdated
            // event, not a callback.
            SignalR.Instance.UpdateStats(statsChange, changeType);
        }
        public static void CheatStats(int coins, int tickets, int experience, int leaguePoints)
        {
            StatsTransaction updateStat = new StatsTransaction(coins, tickets, experience, leaguePoints);
            // Sent with the Debug change type, so the server can tell these apart from normal stat
            // changes.
            SignalR.Instance.UpdateStats(updateStat, StatsChangeType.Debug);
        }
        /// <summary>
        /// Can be used to update stats and get new stats as returnvalue.
        /// </summary>
        /// <param name="playerStats">Statstransaction with updated coins, tickets, experience or leaguepoints.</param>
        /// <param name="callback">Return value</param>
        public static void UpdateStatsByApi(RaceCentral.Azure.Models.PlayerStats playerStats, Action<Result<string>> callback)
        {
            // Unlike UpdateStats this goes over HTTP and returns a result through the callback.
            MobileApp.Instance.Post<RaceCentral.Azure.Models.PlayerStats, string>(PLAYER_UPDATESTATS_API, playerStats, callback);
        }
        static void UpdateStatsCallback(Result<string> obj)
        {
        }
    }

    /// <summary>
    /// Vehicle api
    /// </summary>
    public class VehicleApi
    {
        /// <summary>
        /// Get vehicleId based on topspeed, grip and turnspeed and vehicle code
        /// </summary>
        /// <param name="vehicleData"></param>
        /// <param name="callback"></param>
        public static void GetId(VehicleData vehicleData, System.Action<Result<string>> callback)
        {
            MobileApp.Instance.Post<VehicleData, string>(VEHICLE_API + "getid", vehicleData, callback);
        }
        public static void IsOwned(string vehicleId, System.Action<Result<bool>> callback)
        {
            // The vehicle id is sent as a query value, and the server answers with a bool.
            var queryString = AzureHelper.QueryBuilder("vehicleId", vehicleId);
            MobileApp.Instance.Get<bool>(VEHICLE_API, queryString, callback);
        }
    }


    /// <summary>
    /// Playerapi
    /// </summary>
    public class PlayerApi
    {
        /// <summary>
        /// Update player nickname
        /// </summary>
        /// <param name="nickName">Nickname</param>
        /// <param name="avatarCode">Avatar code</param>
        public static void UpdateBasicInfo(string nickName, string avatarCode, string countryCode = null)
        {
            // The nickname is saved locally before the post, so it persists even if the server
            // update fails.
            RaceCentralClient.PreviousNickname = nickName;
            if (String.IsNullOrEmpty(countryCode))
            {
                countryCode = Utilities.GetCountryCode(Application.systemLanguage);
            }
            UpdatePlayer(CurrentPlayer.Id, nickName, avatarCode, countryCode, null);


        }

        /// <summary>
        /// Update Player Avatar
        /// </summary>
        /// <param name="avatarCode"></param>
        public static void UpdateAvatar(string avatarCode)
        {
            // Only the avatar changes. Every other field, including the Facebook id, is resent
            // from CurrentPlayer.
            PlayerApi.UpdatePlayer(RaceCentralClient.CurrentPlayer.Id, RaceCentralClient.CurrentPlayer.Nickname, avatarCode, RaceCentralClient.CurrentPlayer.CountryCode, RaceCentralClient.CurrentPlayer.FacebookId);
        }


        /// <summary>
        /// Update the player in database and on signalr.
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="nickname">Nickname</param>
        /// <param name="avatarCode">Avatar code</param>
        /// <param name="countryCode">Country code</param>
        /// <param name="facebookId">A unique encrypted Id from facebook api</param>
        private static void UpdatePlayer(string userId, string nickname, string avatarCode,
            string countryCode, string facebookId = null)
        {
            CompactPlayer player = new CompactPlayer()
            {
                Id = userId,
                Nickname = nickname,
                AvatarCode = avatarCode,
                CountryCode = countryCode,
                FacebookId = facebookId
            };
            MobileApp.Instance.Post<CompactPlayer, RaceCentral.Azure.Models.Player>(PLAYER_API, player, OnUpdateProfile);


        }

        /// <summary>
        /// Event handler for connection to facebook
        /// </summary>
        /// <param name="user">Facebook user</param>
        public static void ConnectedToFacebook(User user)
        {
            // Only a non-empty Facebook id updates the profile. Otherwise this throws without
            // sending anything.
            if (!string.IsNullOrEmpty(user.FBId))
            {
                // Every other field is copied from CurrentPlayer, so only the Facebook id changes
                // on the server.
                CompactPlayer player = new CompactPlayer()
                {
                    Id = RaceCentralClient.CurrentPlayer.Id,
                    Nickname = RaceCentralClient.CurrentPlayer.Nickname,
                    AvatarCode = RaceCentralClient.CurrentPlayer.AvatarCode,
                    CountryCode = RaceCentralClient.CurrentPlayer.CountryCode,
                    FacebookId = user.FBId
                };
                // User attributes go to analytics before the profile post, whatever the post
                // result.
                Bellaria.AnalyticsSystem.CustomAnalyticEvents.SendUserAtributes(user.Gender, user.Birthday);
                MobileApp.Instance.Post<CompactPlayer, RaceCentral.Azure.Models.Player>(PLAYER_API, player, OnUpdateProfile);
            }
            else
            {
                throw new NullReferenceException("facebookId was null or empty!");
            }
        }

        /// <summary>
        /// Get userIds based on the facebookIds 
        /// </summary>
        /// <param name="fbIds">Array of facebook ids</param>
        /// <param name="callback">Result</param>
        public static void GetUserIdsByFacebookIds(string[] fbIds, System.Action<Result<List<String>>> callback)
        {
            // Facebook ids are sent as one comma-separated query value.
            var queryString = AzureHelper.QueryBuilder("fbIds", fbIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Get<List<String>>(PLAYER_API + FACEBOOK_API, queryString, callback);
        }

        /// <summary>
        /// Handler for facebook friends list
        /// </summary>
        public static void FriendsReady()
        {
            // Facebook ids are turned into RaceCentral ids first. The friend list is only extended
            // when that lookup returns.
            GetUserIdsByFacebookIds(FacebookUtil.Friends.Select(x => x.FBId).ToArray(), FriendsToUserIdCallback);
        }

        /// <summary>
        /// The callback that gets called when the facebook friends id gets turned into racecentralids
        /// </summary>
        /// <param name="result">The return value</param>
        private static void FriendsToUserIdCallback(Result<List<string>> result)
        {
            if (result.Success)
            {
                foreach (var s in result.Data)
                {

                    RaceCentralClient.AddFriend(s);
                }
            }
            // Listeners are notified even when the lookup failed. They then get the current list,
            // which may hold only team members.
            if (OnFriendsListReady != null)
                OnFriendsListReady(_friends.ToArray());
        }
        /// <summary>
        /// Disconnect from facebook
        /// </summary>
        public static void DisconnectFacebook()
        {
            // This changes CurrentPlayer itself before the server answers, so local state shows
            // the reset profile immediately.
            RaceCentral.Azure.Models.Player user = CurrentPlayer;
            user.FacebookId = null;
            // The avatar goes back to the first avatar in AvatarManager, which must hold at least
            // one entry.
            user.AvatarCode = AvatarManager.instance.Avatars[0].name;
            // The nickname goes back to the locally saved one, which is null if none was ever
            // stored.
            user.Nickname = RaceCentralClient.PreviousNickname;
            MobileApp.Instance.Post<RaceCentral.Azure.Models.Player, RaceCentral.Azure.Models.Player>(PLAYER_API, user, OnUpdateProfile);
        }

        /// <summary>
        /// Query the database for one player based on the userId
        /// </summary>
        /// <param name="userId">The player to query for</param>
        /// <param name="callback">The callback giving access to the player that gets return from call</param>
        public static void GetPlayer(string userId, System.Action<Result<RaceCentral.Azure.Models.Player>> callback)
        {

            // A single id is sent under the plural "userIds" key, the same key GetPlayers uses for
            // a comma-separated list.
            var queryString = AzureHelper.QueryBuilder("userIds", userId);
            MobileApp.Instance.Get<RaceCentral.Azure.Models.Player>(PLAYER_API, queryString, callback);
        }

        /// <summary>
        /// Query the database for many players based on the userId
        /// </summary>
        /// <param name="userIds">The players to query for</param>
        /// <param name="callback">The callback giving access to the players that gets return from call</param>
        public static void GetPlayers(string[] userIds, System.Action<Result<List<RaceCentral.Azure.Models.Player>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("userIds", userIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.Player>>(PLAYER_API, queryString, callback);
        }

        /// <summary>
        /// Query the database for one player Compact based on the userId
        /// </summary>
        /// <param name="userId">The player to query for</param>
        /// <param name="callback">The callback giving access to the player that gets return from call</param>
        public static void GetCompactPlayer(string userId, System.Action<Result<RaceCentral.Azure.Models.CompactPlayer>> callback)
        {

            var queryString = AzureHelper.QueryBuilder("userIds", userId);
            MobileApp.Instance.Get<RaceCentral.Azure.Models.CompactPlayer>(PLAYER_API + "compact/", queryString, callback);
        }

        /// <summary>
        /// Query the database for many players based on the userId
        /// </summary>
        /// <param name="userIds">The players to query for</param>
        /// <param name="callback">The callback giving access to the players that gets return from call</param>
        public static void GetCompactPlayers(string[] userIds, System.Action<Result<List<CompactPlayer>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("userIds", userIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.CompactPlayer>>(PLAYER_API + "compact/", queryString, callback);
        }
        public static void GetGamerCard(string userId, System.Action<Result<PublicPlayer>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("userId", userId);
            MobileApp.Instance.Get<PublicPlayer>(PLAYER_API + "gamercard/", queryString, callback);
        }

        /// <summary>
        /// Get the pubic mytrcks data based on user id and slot
        /// </summary>
        /// <param name="userId">The user</param>
        /// <param name="slot">The save slot of the give users mytrack </param>
        /// <param name="callback">Returns an BaseMyTrack</param>
        public static void GetPublicMyTrack(string userId, int slot, System.Action<Result<BaseMyTrack>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object> { { "userId", userId }, { "slot", slot } });
            MobileApp.Instance.Get<BaseMyTrack>(PLAYER_API + "mytracks/public/", queryString, callback);
        }

        /// <summary>
        /// Get the pubic mytrcks data based on user id and slot
        /// </summary>
        /// <param name="userId">The user</param>
        /// <param name="slot">The save slot of the give users mytrack </param>
        /// <param name="callback">Returns an BaseMyTrack</param>
        public static void GetMyTrack(string userId, int slot, System.Action<Result<MyTrack>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object> { { "userId", userId }, { "slot", slot } });
            MobileApp.Instance.Get<MyTrack>(PLAYER_API + "mytracks/compact/", queryString, callback);
        }

        public static void GetMyTrackStatistics(string mapId, System.Action<Result<MyTrackStatistics>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("mapId", mapId);
            MobileApp.Instance.Get<MyTrackStatistics>(PLAYER_API + "mytracks/full/", queryString, callback);
        }

        public static void ClaimCoins(string mapId)
        {
            var data = new CustomQuery<string>(mapId);
            MobileApp.Instance.Post<CustomQuery<string>>(PLAYER_API + "mytracks/claim/", data);
        }




        /// <summary>
        /// search for a player based on username
        /// </summary>
        /// <param name="userName">Part or full name</param>
        /// <param name="callback">Returns a list of players with the matches</param>
        public static void Search(string userName, System.Action<Result<List<RaceCentral.Azure.Models.Player>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("userName", userName);
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.Player>>(PLAYER_API + "search/", queryString, callback);
        }

        /// <summary>
        /// Replacement for the earlier method... updates the player ad multiplier value
        /// </summary>
        /// <param name="multiplier">value default 0f -> </param>
        public static void UpdateAdMultiplier(float multiplier, Action<Result<MultiplierData>> callback)
        {
            var data = new CustomQuery<float>(multiplier);
            MobileApp.Instance.Post<CustomQuery<float>, MultiplierData>(PLAYER_API + "updateadmultiplier", data, callback);
        }

        /// <summary>
        /// However many hours it's to be active
        /// </summary>
        /// <param name="multiplier"></param>
        /// <param name="hours"></param>
        /// <param name="callback"></param>
        public static void UpdateRewardMultiplier(float multiplier, int hours, Action<Result<MultiplierData>> callback)
        {
            Debug.Log("UpdateRewardMultiplier");
            var data = new CustomQuery<float, int>(multiplier, hours);
            MobileApp.Instance.Post<CustomQuery<float, int>, MultiplierData>(PLAYER_API + "updaterewardmultiplier", data, callback);
        }


        /// <summary>
        /// Callback for UpdateDatabase(). Updates the player data if database update was success.
        /// </summary>
        /// <param name="result">Player data</param>
        private static void OnUpdateProfile(Result<RaceCentral.Azure.Models.Player> result)
        {
            // On success the server copy becomes CurrentPlayer and listeners are notified. A
            // failure shows a fatal error instead.
            if (result.Success)
            {
                RaceCentralClient.CurrentPlayer = result.Data;
                Debug.Log("avatar: " + result.Data.AvatarCode);
                if (OnPlayerUpdateEvent != null)
                {
                    OnPlayerUpdateEvent(result.Data);
                }
            }
            else
            {
                ErrorManager.ShowFatalError(result.Error.Message, string.Empty);
            }
        }
    }

    /// <summary>
    /// Getting ghosts from the database api
    /// </summary>
    public class GhostApi
    {
        /// <summary>
        /// Get the mygost based on map id and score type sorting
        /// </summary>
        /// <param name="mapId">The map</param>
        /// <param name="scoreType">the which type to sort by</param>
        /// <param name="callback">Return ghost car data</param>
        public static void GetPersonalBest(string mapId, ScoreType scoreType, System.Action<Result<GhostCarData>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object> { { "mapId", mapId }, { "scoreType", scoreType } });
            MobileApp.Instance.Get<GhostCarData>(GHOST_API + "personal/", queryString, callback);
        }

        /// <summary>
        /// Get the target's racecentral personal ghostcardata
        /// </summary>
        /// <param name="mapId">The map you want to get the driver ghost</param>
        /// <param name="callback">returns ghostdatacar racecentral or not</param>
        public static void GetTargetGhostData(string mapId, Action<Result<GhostCarData>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("mapId", mapId);
            MobileApp.Instance.Get<GhostCarData>(GHOST_API + "target/", queryString, callback);
        }

        /// <summary>
        /// !!This ghost is featured on client, but deprecated and has no server updates.!!
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="scoreType"></param>
        /// <param name="friendIds"></param>
        /// <param name="callback"></param>
        public static void GetFriendsGhostData(string mapId, ScoreType scoreType, string[] friendIds, System.Action<Result<List<GhostCarData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                { "mapId", mapId },
                { "scoreType", scoreType },
                { "friendIds", friendIds.GetCommaSeparatedFromArray() }
            });
            MobileApp.Instance.Get<List<GhostCarData>>(GHOST_API + "friends/", queryString, callback);
        }

        /// <summary>
        /// !!This ghost is featured on client, but deprecated and has no server updates.!!
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="callback"></param>
        public static void GetBestLeaguePoolGhostData(string mapId, System.Action<Result<GhostCarData>> callback)
        {
            // The current player's id is added to the query, so CurrentPlayer must be set.
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                { "userId", RaceCentralClient.CurrentPlayer.Id },
                { "mapId", mapId }
            });
            MobileApp.Instance.Get<GhostCarData>(GHOST_API + "league/pool/", queryString, callback);
        }

        /// <summary>
        /// Get a list of ghosts that we should compete against while in tour
        /// </summary>
        /// <param name="mapId">The tourmap</param>
        /// <param name="maxCount">Max number of competitors</param>
        /// <param name="callback">Returns a list of Ghosts</param>
        public static void GetRandomGhosts(string mapId, int maxCount, System.Action<Result<List<GhostCarData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"mapId", mapId },
                {"count", maxCount }
            });
            MobileApp.Instance.Get<List<GhostCarData>>(GHOST_API + "random/", queryString, callback);
        }



        /// <summary>
        /// Get a single player best time getter
        /// </summary>
        /// <param name="mapId">Get the map</param>
        /// <param name="cupPoolId">Get the cup ghost i racing in</param>
        /// <param name="callback">Returns the best ghost</param>
        public static void GetCupPoolMapBest(string mapId, string cupPoolId, System.Action<Result<GhostCarData>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"mapId", mapId },
                {"cupPoolId", cupPoolId }
            });
            MobileApp.Instance.Get<GhostCarData>(GHOST_API + "cup/", queryString, callback);
        }

        /// <summary>
        /// Get multilpe cup pool best -> cup experience
        /// </summary>
        /// <param name="mapId">The map</param>
        /// <param name="cupPoolId">All the ghosts competing in a particular cup pool</param>
        /// <param name="maxCount">Max competitors</param>
        /// <param name="callback">Returns a list of GhostCars that we should compete against</param>
        public static void GetCupPoolGhosts(string mapId, string cupPoolId, int maxCount, System.Action<Result<List<GhostCarData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"mapId", mapId },
                {"cupPoolId", cupPoolId },
                {"count", maxCount }
            });
            MobileApp.Instance.Get<List<GhostCarData>>(GHOST_API + "cup/pool/", queryString, callback);

        }

        /// <summary>
        /// Get ghosts ordered based on rotation for serialization in the event Event experience.
        /// </summary>
        /// <param name="eventPoolId"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        public static void GetEventGhosts(string eventPoolId, int count, Action<Result<List<GhostCarData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"eventPoolId", eventPoolId },
                {"count", count },

            });
            MobileApp.Instance.Get<List<GhostCarData>>(GHOST_API + "event/", queryString, callback);
        }



        /// <summary>
        /// Updates the ghost and sends it to the database in serialized form.
        /// </summary>
        /// <param name="highscoreId">The highscore id</param>
        /// <param name="data">The actual ghost in string form</param>
        /// <param name="version">The serialization version</param>
        public static void SendGhost(string highscoreId, string data, string version, Action<Result<string>> callback = null)
        {
            // highscoreId and version must be non-empty, or this throws ArgumentNullException. The
            // ghost is linked to its highscore only by id.
            if (string.IsNullOrEmpty(highscoreId))
            {
                throw new System.ArgumentNullException("HighscoreId can't be null!");
            }
            if (string.IsNullOrEmpty(data) && data.Length < 5)
            {
                throw new System.ArgumentNullException("Data not in correct format!");
            }
            if (string.IsNullOrEmpty(version))
            {
                throw new System.ArgumentNullException("Version can't be null!");
            }
            // Only the highscore id is filled in, so the server attaches the ghost to an existing
            // highscore.
            RaceCentral.Azure.Models.GhostCarData ghostData = new GhostCarData()
            {
                Highscore = new BaseHighscore { Id = highscoreId },
                Data = data,
                Version = version
            };
            MobileApp.Instance.Post<RaceCentral.Azure.Models.GhostCarData, string>(GHOST_API, ghostData, callback);
        }
    }

    /// <summary>
    /// Map data
    /// </summary>
    public class MapDataApi
    {
        /// <summary>
        /// Send racecentral 
        /// </summary>
        public static void Send(int slot, int trackValue, int laps, string blocks, string rotations, string types, string decorations, float total, List<float> lapTimes, VehicleData vehicle, string ghostCarDataString, Action<Result<MapData>> callback)
        {
            // Each failed check shows a fatal error, logs it and throws before anything is sent.
            // Slot 0 is valid; only negative slots are rejected.
            if (slot < 0)
            {
                ErrorManager.ShowFatalError("Save slot not given!", "Fatal error!");
                Debug.Log("Save slot not given!");
                throw new System.ArgumentNullException("Save slot has to be delivered!");
            }
            // The map name is generated on the client for each publish.
            string name = Utilities.GenerateMapName();
            if (string.IsNullOrEmpty(blocks))
            {
                ErrorManager.ShowFatalError("blocks is empty!", "Fatal error!");
                Debug.Log("blocks is empty!");
                throw new System.ArgumentNullException("blocks is empty!");
            }
            if (string.IsNullOrEmpty(rotations))
            {
                ErrorManager.ShowFatalError("rotations is empty!", "Fatal error!");
                Debug.Log("rotations is empty!");
                throw new System.ArgumentNullException("rotations is empty!");
            }
            if (string.IsNullOrEmpty(types))
            {
                ErrorManager.ShowFatalError("types is empty!", "Fatal error!");
                Debug.Log("types is empty!");
                throw new System.ArgumentNullException("types is empty!");
            }
            if (string.IsNullOrEmpty(decorations))
            {
                ErrorManager.ShowFatalError("decorations is empty!", "Fatal error!");
                Debug.Log("decorationsis empty!");
                throw new System.ArgumentNullException("decorations is empty!");
            }
            if (total == 0)
            {
                ErrorManager.ShowFatalError("total is 0f!", "Fatal error!");
                Debug.Log("total is 0f!");
                throw new System.ArgumentNullException("total is 0f!");
            }
            if (lapTimes == null || lapTimes.Count <= 0)
            {
                ErrorManager.ShowFatalError("lapTimes is null or empty!", "Fatal error!");
                Debug.Log("lapTimes is null or empty!");
                throw new System.ArgumentNullException("lapTimes is null or empty!");
            }
            if (vehicle == null)
            {
                ErrorManager.ShowFatalError("vehicle is null!", "Fatal error!");
                Debug.Log("vehicle is null!");
                throw new System.ArgumentNullException("vehicle is null!");
            }
            if (lapTimes == null || lapTimes.Count <= 0)
            {
                ErrorManager.ShowFatalError("lapTimes is null or empty!", "Fatal error!");
                Debug.Log("lapTimes is null or empty!");
                throw new System.ArgumentNullException("lapTimes is null or empty!");
            }
            if (lapTimes == null || lapTimes.Count <= 0)
            {
                ErrorManager.ShowFatalError("lapTimes is null or empty!", "Fatal error!");
                Debug.Log("lapTimes is null or empty!");
                throw new System.ArgumentNullException("lapTimes is null or empty!");
            }

            // fill up the map data data...
            var mapData = new MapData
            {
                Name = name,
                Laps = laps,
                BlockCharacters = blocks,
                RotationCharacters = rotations,
                TypeCharacters = types,
                DecorationCharacters = decorations,
                TrackValue = trackValue
            };

            // fill up the highscore data...
            var highscoreData = new BaseHighscore
            {
                BestLap = lapTimes.Min(),
                Total = lapTimes.Sum(),
                Player = RaceCentralClient.CurrentPlayer,
                VehicleData = vehicle,
            };

            // validate ghost data string...
            if (string.IsNullOrEmpty(ghostCarDataString) || ghostCarDataString.Length < 5)
            {
                ErrorManager.ShowFatalError("GhostData not in correct format!", "Fatal error!");
                Debug.Log("GhostData not in correct format!");
                throw new System.ArgumentNullException("GhostData not in correct format!");
            }

            // versioning sanity check...
            if (string.IsNullOrEmpty(GhostManager.Version))
            {
                ErrorManager.ShowFatalError("Version can't be null", "Fatal error!");
                Debug.Log("Version can't be null");
                throw new System.ArgumentNullException("Version can't be null!");
            }

            var ghostData = new GhostCarData
            {
                Data = ghostCarDataString,
                Version = GhostManager.Version
            };

            // Map, highscore, ghost and slot go up in one request, so the server receives them
            // together.
            var data = new PublishData
            {
                Highscore = highscoreData,
                GhostCarData = ghostData,
                MapData = mapData,
                Slot = slot
            };

            MobileApp.Instance.Post<PublishData, MapData>(MAP_API, data, callback);
        }

        /// <summary>
        /// Clears the mymap of any current data.
        /// </summary>
        public static void Clear(int slot, Action<Result<MapData>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("slot", slot);
            MobileApp.Instance.Get<MapData>(MAP_API + "clear/", queryString, callback);
        }

        /// <summary>
        /// Get map data.
        /// </summary>
        /// <param name="mapId">Get the map id based on the data needed</param>
        /// <param name="callback">return result which should always be racecentral</param>
        public static void Get(string mapId, Action<Result<MapData>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("mapId", mapId);
            MobileApp.Instance.Get<MapData>(MAP_API, queryString, callback);
        }
    }
    /// <summary>
    /// tour/preview/:id, tour/competitors/:id, ..
    /// </summary>
    public class TourApi
    {
        /// <summary>
        /// Post the racecentral in terms of ghost cars to get your racecentral back in the return value.
        /// </summary>
        /// <param name="mapIds"></param>
        /// <param name="callback"></param>
        public static void PostTourScores(string[] mapIds, Action<Result<string>> callback)
        {
            // The player id and the comma-joined map ids are sent as a two-part query.
            // CurrentPlayer must be set.
            CustomQuery<string, string> data = new CustomQuery<string, string>(RaceCentralClient.CurrentPlayer.Id, mapIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Post<CustomQuery<string, string>, string>(TOUR_API, data, callback);
        }
        /// <summary>
        /// Move on to the next map...
        /// </summary>
        /// <param name="bossIndex"></param>
        /// <param name="mapId"></param>
        /// <param name="callback"></param>
        public static void BossBeated(int bossIndex, string mapId, Action<Result<string>> callback)
        {
            CustomQuery<int, string> data = new CustomQuery<int, string>(bossIndex, mapId);
            MobileApp.Instance.Post<CustomQuery<int, string>, string>(TOUR_API + "boss/" + "nor", data, callback);
        }

        public static void GetBoss(string mapId, Action<Result<CustomQuery<MapData, GhostCarData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("mapId", mapId);
            MobileApp.Instance.Get<CustomQuery<MapData, GhostCarData>>(TOUR_API + "boss/", queryString, callback);
        }
        /// <summary>
        /// Get the opponents for the next race.
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="wins"></param>
        /// <param name="vehicle"></param>
        /// <param name="callback"></param>
        public static void GetCompetitors(string mapId, int wins, VehicleData vehicle, System.Action<Result<List<TourCompetitor>>> callback)
        {
            // The vehicle must not be null. Its code and upgrade levels are sent so the server can
            // pick competitors for this car.
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"mapId", mapId },
                {"wins", wins },
                {"vehicleCode", vehicle.Code },
                {"topSpeedUpgrades", vehicle.TopSpeedUpgrades },
                {"gripUpgrades", vehicle.GripUpgrades },
                {"turnUpgrades", vehicle.TurnSpeedUpgrades }

            });
            MobileApp.Instance.Get<List<TourCompetitor>>(TOUR_API + "competitors/", queryString, callback);
        }



        /// <summary>
        /// Leave tour gets called...
        /// </summary>
        /// <param name="mapIds"></param>
        /// <param name="callback"></param>
        public static void LeaveTour(string[] mapIds, System.Action<Result<List<string>>> callback)
        {
            // Same payload shape as PostTourScores: player id plus comma-joined map ids.
            CustomQuery<string, string> data = new CustomQuery<string, string>(RaceCentralClient.CurrentPlayer.Id, mapIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Post<CustomQuery<string, string>, List<string>>(TOUR_API + "leave/", data, callback);
        }

        /// <summary>
        /// Get the previews of the given maps.
        /// </summary>
        /// <param name="mapIds"></param>
        /// <param name="callback"></param>
        public static void GetMaps(string[] mapIds, System.Action<Result<List<TourMapPreview>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("mapIds", mapIds.GetCommaSeparatedFromArray());
            MobileApp.Instance.Get<List<TourMapPreview>>(TOUR_API + "preview/", queryString, callback);
        }

        /// <summary>
        /// Get a random map.
        /// </summary>
        /// <param name="callback"></param>
        public static void GetRandom(System.Action<Result<List<TourMapPreview>>> callback)
        {
            // The short overloads default to excluding both played and expired maps.
            GetRandom(1, true, true, callback);
        }
        /// <summary>
        /// Get multiple random maps...
        /// </summary>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        public static void GetRandom(int count, System.Action<Result<List<TourMapPreview>>> callback)
        {
            GetRandom(count, true, true, callback);
        }

        public static void GetRandomIce(int count, System.Action<Result<List<RaceCentral.Azure.Models.TourMapPreview>>> callback)
        {
            GetRandomIce(count, true, true, callback);
        }

        public static void GetRandomIce(int count, bool excludePlayed, bool excludeExpired, System.Action<Result<List<RaceCentral.Azure.Models.TourMapPreview>>> callback)
        {

            // Same query as GetRandom, sent to the ice preview endpoint.
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"count", count },
                 {"excludePlayed", excludePlayed },
                  {"excludeCleared", excludeExpired }

            });
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.TourMapPreview>>(TOUR_API + "icepreview/", queryString, callback);
        }
        public static void GetRandomGrave(int count, System.Action<Result<List<RaceCentral.Azure.Models.TourMapPreview>>> callback)
        {
            GetRandomGrave(count, true, true, callback);
        }

        public static void GetRandomGrave(int count, bool excludePlayed, bool excludeExpired, System.Action<Result<List<RaceCentral.Azure.Models.TourMapPreview>>> callback)
        {

            // Same query as GetRandom, sent to the grave preview endpoint.
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"count", count },
                 {"excludePlayed", excludePlayed },
                  {"excludeCleared", excludeExpired }

            });
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.TourMapPreview>>(TOUR_API + "gravepreview/", queryString, callback);
        }

        public static void GetRandom(int count, bool excludePlayed, bool excludeExpired, System.Action<Result<List<TourMapPreview>>> callback)
        {

            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"count", count },
                 {"excludePlayed", excludePlayed },
                  {"excludeCleared", excludeExpired }

            });
            MobileApp.Instance.Get<List<TourMapPreview>>(TOUR_API + "preview/", queryString, callback);
        }


    }

    /// <summary>
    /// Highscore api
    /// </summary>
    public class HighscoreApi
    {
        /// <summary>
        /// My tracks score post returns the highscore.
        /// </summary>
        /// <param name="mapId">The map you are uploading to the server</param>
        /// <param name="lapTimes">The lap times for the different levels</param>
        /// <param name="vehicle">Racestats of the vehicle used</param>
        /// <param name="callback">Returns the best and the list of players ascending/descending based on parameters</param>
        /// <param name="limit">limit of how many to return</param>
        /// <param name="offset">if paging - from wich item</param>
        /// <param name="sortBy">enum sorting</param>
        /// <param name="filterBy">enum filtering</param>
        public static void SendMyTrackScore(string mapId, List<float> lapTimes, VehicleData vehicle, Action<Result<PostScoreResult>> callback, int limit = 10, int? offset = null, SortBy sortBy = SortBy.Total, FilterBy filterBy = FilterBy.League)
        {
            var data = new BaseHighscore
            {
                Player = RaceCentralClient.CurrentPlayer,
                MapId = mapId,
                Total = lapTimes.Sum(),//completionTime || TotalTime
                BestLap = lapTimes.Min(),
                VehicleData = vehicle
            };
            var arg1 = new ResponseScoreFilter
            {
                Limit = limit,
                SortBy = sortBy,
                FilterBy = filterBy,
                Offset = offset
            };

            var queryData = new CustomQuery<BaseHighscore, ResponseScoreFilter>(data, arg1);

            MobileApp.Instance.Post<CustomQuery<BaseHighscore, ResponseScoreFilter>, PostScoreResult>(HIGHSCORE_API + "mytracks/", queryData, callback);
        }


        /// <summary>
        /// New and improved version...
        /// Tour post race sumission for highscore
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="tier"></param>
        /// <param name="lapTimes"></param>
        /// <param name="vehicle"></param>
        /// <param name="callback"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <param name="sortBy"></param>
        /// <param name="filterBy"></param>
        public static void SendTourScore(string mapId, RewardTier tier, List<float> lapTimes, VehicleData vehicle, Action<Result<NewPostTourScoreResult>> callback, int limit = 10, int? offset = null, SortBy sortBy = SortBy.Total, FilterBy filterBy = FilterBy.League)
        {
            // Same highscore shape as SendMyTrackScore, with the reward tier sent as a third query
            // element.
            var data = new BaseHighscore
            {
                Player = RaceCentralClient.CurrentPlayer,
                MapId = mapId,
                Total = lapTimes.Sum(),
                BestLap = lapTimes.Min(),
                VehicleData = vehicle
            };
            var arg1 = new ResponseScoreFilter
            {
                Limit = limit,
                SortBy = sortBy,
                FilterBy = filterBy,
                Offset = offset
            };

            var queryData = new CustomQuery<BaseHighscore, ResponseScoreFilter, RewardTier>(data, arg1, tier);

            MobileApp.Instance.Post<CustomQuery<BaseHighscore, ResponseScoreFilter, RewardTier>, NewPostTourScoreResult>(HIGHSCORE_API + "tour/" + "/nor", queryData, callback);
        }

        /// <summary>
        /// Old Method obsoleted...
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="lapTimes"></param>
        /// <param name="vehicle"></param>
        /// <param name="cupId"></param>
        /// <param name="cupPoolId"></param>
        /// <param name="callback"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <param name="sortBy"></param>
        /// <param name="filterBy"></param>
        public static void SendCupScore(string mapId, List<float> lapTimes, VehicleData vehicle, string cupId, string cupPoolId, Action<Result<NewPostCupScoreResult>> callback, int limit = 10, int? offset = null, SortBy sortBy = SortBy.Total, FilterBy filterBy = FilterBy.Global)
        {
            // Cup scores also carry the cup and pool ids. Total is the lap sum and BestLap the
            // fastest lap.
            var data = new CupHighscoreData
            {
                Player = RaceCentralClient.CurrentPlayer,
                MapId = mapId,
                CupId = cupId,
                CupPoolId = cupPoolId,
                Total = lapTimes.Sum(),
                BestLap = lapTimes.Min(),
                VehicleData = vehicle
            };
            var arg1 = new ResponseScoreFilter
            {
                Limit = limit,
                SortBy = sortBy,
                FilterBy = filterBy,
                Offset = offset
            };

            var queryData = new CustomQuery<BaseHighscore, ResponseScoreFilter>(data, arg1);

            MobileApp.Instance.Post<CustomQuery<BaseHighscore, ResponseScoreFilter>, NewPostCupScoreResult>(HIGHSCORE_API + "cup/" +"nor/", queryData, callback);
        }

        public static void SendEventScore(string mapId, string eventId, string eventPoolId, float bestLap, VehicleData vehicle, Action<Result<PostEventScoreResult>> callback, int limit = 10, int? offset = null, SortBy sortBy = SortBy.Total, FilterBy filterBy = FilterBy.Global)
        {
            // Event scores take a single lap time. Total and BestLap are both set to it, so 28.4
            // yields Total 28.4 and BestLap 28.4.
            var data = new EventHighscoreData
            {
                MapId = mapId,
                EventId = eventId,
                EventPoolId = eventPoolId,
                Player = RaceCentralClient.CurrentPlayer,
                VehicleData = vehicle,
                Total = bestLap,
                BestLap = bestLap,
            };

            var arg1 = new ResponseScoreFilter
            {
                Limit = limit,
                SortBy = sortBy,
                FilterBy = filterBy,
                Offset = offset
            };

            var queryData = new CustomQuery<EventHighscoreData, ResponseScoreFilter>(data, arg1);

            MobileApp.Instance.Post<CustomQuery<EventHighscoreData, ResponseScoreFilter>, PostEventScoreResult>(HIGHSCORE_API + EVENT_API, queryData, callback);
        }
        /// <summary>
        /// USed by tour boss highscore to see who is in the lead and what the difference is.
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="limit"></param>
        /// <param name="sortBy"></param>
        /// <param name="filterBy"></param>
        /// <param name="callback"></param>
        /// <param name="offset"></param>
        /// <param name="friendIds"></param>
        public static void GetTourScore(string mapId, int limit, SortBy sortBy, FilterBy filterBy, Action<Result<TourScoreResult>> callback, int? offset = null, string[] friendIds = null)
        {
            var data = CreateRequest(mapId, limit, sortBy, filterBy, offset, friendIds);
            var queryString = AzureHelper.QueryBuilder(data);
            MobileApp.Instance.Get(HIGHSCORE_API + TOUR_API, queryString, callback);
        }
        public static void GetCupScore(string mapId, int limit, SortBy sortBy, string cupId, string cupPoolId, Action<Result<CupScoreResult>> callback, int? offset = null, string[] friendIds = null)
        {
            var data = CreateRequest(mapId, limit, sortBy, FilterBy.Global, offset, friendIds);
            // cupPoolId is sent only together with a non-empty cupId. The filter is always Global
            // here.
            if (!string.IsNullOrEmpty(cupId))
            {
                data.Add("cupId", cupId);
                if (!string.IsNullOrEmpty(cupPoolId))
                {
                    data.Add("cupPoolId", cupPoolId);
                }
            }
            var queryString = AzureHelper.QueryBuilder(data);
            MobileApp.Instance.Get(HIGHSCORE_API + CUP_API, queryString, callback);
        }

        public static void GetEventScore(string eventId, string eventPoolId, int limit, SortBy sortBy, Action<Result<ScoreResult>> callback, int? offset = null, string[] friendIds = null)
        {
            var data = CreateEventRequest(eventId, eventPoolId, limit, sortBy, FilterBy.Global, offset, friendIds);
            var queryString = AzureHelper.QueryBuilder(data);
            MobileApp.Instance.Get(HIGHSCORE_API + EVENT_API, queryString, callback);
        }

        private static Dictionary<string, object> CreateRequest(string mapId, int limit, SortBy sortBy, FilterBy filterBy, int? offset, string[] friendIds)
        {
            if (!string.IsNullOrEmpty(mapId))
            {
                var data = new Dictionary<string, object>();
                data.Add("mapId", mapId);
                data.Add("limit", limit);
                data.Add("sortBy", sortBy);
                data.Add("filterBy", filterBy);
                // Offset is sent only when a value is given, so the server's default paging
                // applies otherwise.
                if (offset.HasValue)
                {
                    data.Add("offset", offset);
                }
                // A null friendIds leaves the parameter out. An empty array sends the literal
                // "EMPTY" instead of an empty value.
                if (friendIds != null)
                {
                    if (friendIds.Length > 0)
                    {
                        data.Add("friendIds", friendIds.GetCommaSeparatedFromArray());
                    }
                    else
                    {
                        data.Add("friendIds", "EMPTY");
                    }
                }
                return data;
            }
            else
            {
                // An empty mapId throws before any request is built.
                throw new System.NullReferenceException("mapId is null!");
            }
        }
        private static Dictionary<string, object> CreateEventRequest(string eventId, string eventPoolId, int limit, SortBy sortBy, FilterBy filterBy, int? offset, string[] friendIds)
        {
            // An empty eventId throws. eventPoolId is added as given, even when null.
            if (!string.IsNullOrEmpty(eventId))
            {
                var data = new Dictionary<string, object>();
                data.Add("eventId", eventId);
                data.Add("eventPoolId", eventPoolId);
                data.Add("limit", limit);
                data.Add("sortBy", sortBy);
                data.Add("filterBy", filterBy);
                if (offset.HasValue)
                {
                    data.Add("offset", offset);
                }
                if (friendIds != null)
                {
                    if (friendIds.Length > 0)
                    {
                        data.Add("friendIds", friendIds.GetCommaSeparatedFromArray());
                    }
                    else
                    {
                        data.Add("friendIds", "EMPTY");
                    }
                }
                return data;
            }
            else
            {
                throw new System.NullReferenceException("mapId is null!");
            }
        }
    }

    /// <summary>
    /// Rating api
    /// </summary>
    public class RatingApi
    {
        /// <summary>
        /// Checekd if the player rated the track already
        /// </summary>
        /// <param name="userId">The user voting</param>
        /// <param name="mapId">The map to check if already voted</param>
        /// <param name="callback">Returns a bool .. true/false depending if already voted on the track</param>
        public static void HasRated(string userId, string mapId, System.Action<Result<bool>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object> { { "userId", userId }, { "mapId", mapId } });
            MobileApp.Instance.Get<bool>(MAP_API + RATING_API + "hasrated", queryString, callback);
        }

        /// <summary>
        /// Go ahead and Vote on a track you have finished racing and are eligible for.
        /// </summary>
        /// <param name="mapId">The track to "Like" or "Dislike"</param>
        /// <param name="callback">Returns the new rating int on the selected map in database </param>
        public static void Vote(string mapId, System.Action<Result<int>> callback)
        {
            var data = new CustomQuery<string>(mapId);
            MobileApp.Instance.Post<CustomQuery<string>, int>(MAP_API + RATING_API, data, callback);
        }
    }


    /// <summary>
    /// League api
    /// </summary>
    public class LeagueApi
    {
        /// <summary>
        /// Get the player League statistics page
        /// </summary>
        /// <param name="userId">The playerid</param>
        /// <param name="callback">Return a leagueStatistics object containing total leaguepoints and the player's best result as an embedded HighscoreScores</param>
        public static void GetLeagueStatistics(string userId, System.Action<Result<LeagueStatistics>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("userId", userId);
            MobileApp.Instance.Get<LeagueStatistics>(LEAGUE_API + "stats/", queryString, callback);
        }

        /// <summary>
        /// Get player rank based on league points
        /// </summary>
        /// <param name="callback">Return a result containing an int value</param>
        public static void GetPlayerRank(Action<Result<int>> callback)
        {
            MobileApp.Instance.Get<int>(LEAGUE_API + "rank/", callback);
        }
    }

    /// <summary>
    /// Cup api
    /// </summary>
    public class CupApi
    {
        /// <summary>
        /// Get the the current cup - CupPreview
        /// </summary>
        /// <param name="callback">Return the cup preview data with a info container</param>
        public static void Get(System.Action<Result<CupPreview>> callback)
        {
            MobileApp.Instance.Get<CupPreview>(CUP_API, callback);
        }
        /// <summary>
        /// Send the join signal to server in order to create or fill up pool for a cup
        /// </summary>
        /// <param name="cupId">The cup id</param>
        /// <param name="callback">Returns a bool if the rules has changed. Needs to re-check the rules if changed.</param>

        public static void Join(string cupId, CarPerformance carPerformance, int prize, Action<Result<string>> callback)
        {
            // Cup id, car performance and prize travel together as one three-part query.
            CustomQuery<string, CarPerformance, int> data = new CustomQuery<string, CarPerformance, int>(cupId, carPerformance, prize);
            MobileApp.Instance.Post<CustomQuery<string, CarPerformance, int>, string>(CUP_API + "join/", data, callback);
        }
        /// <summary>
        /// Get cupscoreboards for a cuppool - cupPool
        /// </summary>
        /// <param name="cupPoolId">Get the cupscoreboard in a particular cup pool</param>
        /// <param name="callback">Returns a CupScoreboards containing a CurrentMap info, a list of racecentral in regular
        /// RaceCentral.Azure.Models.Player format, a group of ghostdatacar in cup ghost format im_a_ghost, a list of racecentral 
        /// containing info about the cupcupcards for regular cup and one for super, and lastly cupscores</param>
        public static void GetScoreboards(string cupPoolId, System.Action<Result<List<CupStandingItem>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("cupPoolId", cupPoolId);
            MobileApp.Instance.Get<List<CupStandingItem>>(CUP_API + "scoreboards/", queryString, callback);
        }
        /// <summary>
        /// Get all cup scores positions on the boards...
        /// </summary>
        /// <param name="cupPoolId"></param>
        /// <param name="callback"></param>
        public static void GetCupPositions(string userId, string cupPoolId, System.Action<Result<List<int?>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object>
            {
                {"userId", userId },{"cupPoolId", cupPoolId }
            });

            MobileApp.Instance.Get<List<int?>>(CUP_API + "positions/", queryString, callback);
        }
    }

    /// <summary>
    /// Event api
    /// </summary>
    public class EventApi
    {
        /// <summary>
        /// Get an eventpreview - cupPool
        /// </summary>
        /// <param name="callback">returns an event preview containing an infocontainer, a map if unfinished and a cup cupPool</param>
        public static void Get(Action<Result<EventPreview>> callback)
        {
            MobileApp.Instance.Get<EventPreview>(EVENT_API, callback);
        }
        /// <summary>
        /// Join event - cupPool
        /// </summary>
        /// <param name="eventId">event to join</param>
        /// <param name="callback">returns bool if racecentral die not match the current racecentral</param>
        public static void Join(string eventId, System.Action<Result<string>> callback)
        {
            CustomQuery<string> data = new CustomQuery<string>(eventId);
            MobileApp.Instance.Post<CustomQuery<string>, string>(EVENT_API + "join/", data, callback);
        }
        public static void GetStatistics(string eventPoolId, Action<Result<EventStatistics>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("eventPoolId", eventPoolId);
            MobileApp.Instance.Get<EventStatistics>(EVENT_API + "stats/", queryString, callback);
        }
        /// <summary>
        /// Tries to finish the event map and full fills the objective
        /// </summary>
        /// <param name="mapId">event map id</param>
        /// <param name="callback">returns an int -1 = error, 0 already completed, 1 successful</param>
        public static void Finish(string mapId, Action<Result<int>> callback)
        {
            // The current player's id is sent with the map id, so CurrentPlayer must be set.
            CustomQuery<string, string> data = new CustomQuery<string, string>(RaceCentralClient.CurrentPlayer.Id, mapId);
            MobileApp.Instance.Post<CustomQuery<string, string>, int>(HIGHSCORE_API + EVENT_API + "finish/", data, callback);
        }
    }

    /// <summary>
    /// Data or saveing load api
    /// </summary>
    public class DataApi
    {
        /// <summary>
        /// Let the user store data to his account..
        /// </summary>
        /// <param name="dataString">The huge data string that will be stored in the database</param>
        /// <param name="callback">If the racecentral was a success... 200</param>
        public static void Backup(string dataString, System.Action<Result<PlayerGameData>> callback)
        {
            PlayerGameData data = new PlayerGameData();
            // The local account id and password are read from PlayerPrefs. Missing keys give empty
            // strings.
            data.UserId = PlayerPrefs.GetString("USER_ID");
            data.UserPassword = PlayerPrefs.GetString("PASSWORD");
            data.DeviceInfo = Utilities.GenerateDeviceInfo();
            data.DataString = dataString;
            // The serialization version must match the one sent by Restore and Delete.
            data.SerializationVersion = "1.0";
            // Each linked account id is AES-encrypted before upload. When both Facebook and Google
            // Play are connected, both ids are stored, so either can restore the backup.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                data.FacebookId = Bellaria.Security.AES.Encrypt(FacebookUtil.FacebookId, "AES_KEY_PLACEHOLDER");
            }
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                data.GoogleId = Bellaria.Security.AES.Encrypt(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId, "AES_KEY_PLACEHOLDER");
            }
            MobileApp.Instance.Post<PlayerGameData, PlayerGameData>(GAMEDATA_API, data, callback);
        }

        /// <summary>
        /// Attemts to restore a saved game and get the dataString back
        /// Recommendation - use the callback and send it to the playerprogression RestoreProgressions() method..
        /// </summary>
        /// <param name="callback">This returns the full data as a huge string of the layerprogression</param>
        public static void Restore(System.Action<Result<PlayerGameData>> callback)
        {
            Debug.Log("trying to restore");
            var dict = new Dictionary<String, string>();
            // The ids are encrypted with the same method and key as in Backup, so they match the
            // stored values. Each one is URL-escaped as UTF-8 before the query is built.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                dict.Add("FacebookId", WWW.EscapeURL(Bellaria.Security.AES.Encrypt(FacebookUtil.FacebookId, "AES_KEY_PLACEHOLDER"), System.Text.Encoding.UTF8));
            }
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                dict.Add("GoogleId", WWW.EscapeURL(Bellaria.Security.AES.Encrypt(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId, "AES_KEY_PLACEHOLDER"), System.Text.Encoding.UTF8));
            }
            // If neither Facebook nor Google Play is connected, only the version is sent, and no
            // account id identifies the save.
            dict.Add("SerializationVersion", "1.0");
            var queryString = AzureHelper.QueryBuilder(dict);
            MobileApp.Instance.Get<PlayerGameData>(GAMEDATA_API, queryString, callback);

        }

        /// <summary>
        /// Deletes the gameData data from the database, so another device can't gain access to that data anymore.
        /// </summary>
        /// <param name="callback">When the deletion is done.</param>
        public static void Delete(System.Action<Result<string>> callback)
        {
            Debug.Log("trying to delete");
            var dict = new Dictionary<String, string>();
            // Identifies the save the same way Restore does, so it deletes the record that Restore
            // would return.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                dict.Add("FacebookId", WWW.EscapeURL(Bellaria.Security.AES.Encrypt(FacebookUtil.FacebookId, "AES_KEY_PLACEHOLDER"), System.Text.Encoding.UTF8));
            }
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                dict.Add("GoogleId", WWW.EscapeURL(Bellaria.Security.AES.Encrypt(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId, "AES_KEY_PLACEHOLDER"), System.Text.Encoding.UTF8));
            }
            dict.Add("SerializationVersion", "1.0");
            var queryString = AzureHelper.QueryBuilder(dict);
            MobileApp.Instance.Delete(GAMEDATA_API, queryString, callback);

        }
    }

    /// <summary>
    /// Box api
    /// </summary>
    public class MailboxApi
    {
        /// <summary>
        /// Get mailbox messages
        /// </summary>
        /// <param name="callback">Callback</param>
        public static void GetMessages(Action<Result<Mailbox>> callback)
        {
            // The current player's id is sent, so CurrentPlayer must be set.
            var queryString = AzureHelper.QueryBuilder("userId", RaceCentralClient.CurrentPlayer.Id);
            MobileApp.Instance.Get<RaceCentral.Azure.Models.Mailbox>(PLAYER_API + MAILBOX_API, queryString, callback);
        }

        /// <summary>
        /// Claim the message
        /// </summary>
        /// <param name="rewardId">Set the reward id message as seen..</param>
        /// <param name="callback"></param>
        public static void TryClaimReward(string rewardId, System.Action<Result<string>> callback)
        {
            var data = new CustomQuery<string>(rewardId);
            MobileApp.Instance.Post<CustomQuery<string>, string>(PLAYER_API + MAILBOX_API + "claim/" + "nor", data, callback);
        }
        /// <summary>
        /// Attempts to claim the my track reward...
        /// </summary>
        /// <param name="mapId">which map</param>
        /// <param name="callback">will return the data so that the reward can be added.</param>
        public static void ClaimMyTrackReward(string mapId, Action<Result<RewardData>> callback)
        {
            var data = new CustomQuery<string>(mapId);
            // Same endpoint as PlayerApi.ClaimCoins, but this overload reads the response as
            // RewardData.
            MobileApp.Instance.Post<CustomQuery<string>, RewardData>(PLAYER_API + "mytracks/claim/", data, callback);
        }

    }


    /// <summary>
    /// Team api
    /// </summary>
    public class TeamApi
    {
        public static void Search(string teamName, System.Action<Result<List<TeamCompactData>>> callback)
        {
            var queryString = AzureHelper.QueryBuilder("teamName", teamName);
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.TeamCompactData>>(TEAM_API + "search/", queryString, callback);
        }
        /// <summary>
        /// Get teams by standing
        /// </summary>
        /// <param name="callback"></param>
        public static void GetRankings(System.Action<Result<List<TeamCompactData>>> callback)
        {
            MobileApp.Instance.Get<List<RaceCentral.Azure.Models.TeamCompactData>>(TEAM_API + "rankings/", callback);
        }
        public static void GetGlobalRankings(System.Action<Result<TeamRankingsData>> callback)
        {
            MobileApp.Instance.Get<TeamRankingsData>(TEAM_API + "rankings/global/", callback);
        }

        /// <summary>
        /// Team data. The team the player is in.
        /// </summary>
        /// <param name="teamId">TeamId</param>
        /// <param name="callback">TeamData</param>
        public static void Get(string teamId, bool isAdmin, System.Action<Result<TeamData>> callback)
        {
            // isAdmin is passed to the server along with the team id.
            var queryString = AzureHelper.QueryBuilder(new Dictionary<string, object> { { "teamId", teamId }, { "isAdmin", isAdmin } });
            MobileApp.Instance.Get<TeamData>(TEAM_API, queryString, callback);
        }

        /// <summary>
        /// Create team
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="description">Description</param>
        /// <param name="countryCode">Country code</param>
        /// <param name="avatarCode">Avatarcode</param>
        /// <param name="visibility">Visibility, closed or openned</param>
        /// <param name="callback">TeamData - Active team</param>
        public static void Create(string name, string description, string countryCode, string avatarCode, TeamVisibility visibility, Action<Result<TeamData>> callback)
        {
            var team = new TeamData()
            {
                Name = name,
                Description = description,
                CountryCode = countryCode,
                Visibility = visibility,
                AvatarCode = avatarCode
            };
            MobileApp.Instance.Post<TeamData, TeamData>(TEAM_API, team, callback);
        }
        /// <summary>
        /// Promote new team admin
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="callback">Vote result</param>
        public static void Promote(string userId, System.Action<Result<object>> callback)
        {
            var data = new CustomQuery<string>(userId);
            MobileApp.Instance.Post<CustomQuery<string>, object>(TEAM_API + "promote/", data, callback);
        }
        /// <summary>
        /// Kick someone from the team, admin only
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="callback">Vote result</param>
        public static void Kick(string userId, System.Action<Result<object>> callback)
        {
            var data = new CustomQuery<string>(userId);
            MobileApp.Instance.Post<CustomQuery<string>, object>(TEAM_API + "kick/", data, callback);
        }
        /// <summary>
        /// Decline a player request
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="callback">Vote result</param>
        public static void Decline(string userId, System.Action<Result<object>> callback)
        {
            var data = new CustomQuery<string>(userId);
            MobileApp.Instance.Post<CustomQuery<string>, object>(TEAM_API + "decline/", data, callback);
        }
        /// <summary>
        /// Accept a player request
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="callback">Vote result</param>
        public static void Accept(string userId, System.Action<Result<object>> callback)
        {
            var data = new CustomQuery<string>(userId);
            MobileApp.Instance.Post<CustomQuery<string>, object>(TEAM_API + "accept/", data, callback);
        }
        /// <summary>
        /// Join a team, send request
        /// </summary>
        /// <param name="teamId">TeamId</param>
        /// <param name="userId">UserId</param>
        /// <param name="callback">Team data - inActive team</param>
        public static void Join(string teamId, string userId, System.Action<Result<TeamData>> callback)
        {
            var data = new CustomQuery<string, string>(teamId, userId);
            MobileApp.Instance.Post<CustomQuery<string, string>, RaceCentral.Azure.Models.TeamData>(TEAM_API + "join/", data, callback);
        }
        /// <summary>
        /// Leave your active team
        /// </summary>
        /// <param name="teamId">TeamId</param>
        /// <param name="callback">Team data - inActive team</param>
        public static void Leave(string teamId, System.Action<Result<TeamData>> callback)
        {
            // Only the team id is filled in. The other TeamData fields are left at their defaults.
            var data = new TeamData()
            {
                Id = teamId
            };
            MobileApp.Instance.Post<TeamData, TeamData>(TEAM_API + "leave/", data, callback);
        }
    }


}
