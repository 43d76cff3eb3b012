/*
 * Keeps one SignalR connection to the server's PlayerHub and turns pushed messages and call
 * results into static C# events that other game code subscribes to. Connect must run first: it
 * builds the connection, attaches the header authenticator, wires the lifecycle handlers,
 * registers the server-to-client methods and opens it. Hub calls such as ResetStats and GetClock,
 * and the REST-backed UpdateStats and GetMapCoins, return through callbacks that deserialize a
 * Result wrapper and raise the matching event. Lifecycle changes update the static IsConnected
 * flag and are reported through OnConnectionStateChanged.
 */
namespace Bellaria.Azure {
    using System;
	using UnityEngine;
	using BestHTTP.SignalR;
	using BestHTTP.SignalR.Messages;
	using BestHTTP.SignalR.Hubs;
	using RaceCentral.Azure.Models;
    using static RaceCentral.Enums;

    public class SignalR : MonoBehaviour {
        private static SignalR _instance;

        /// <summary>
        /// Looked up with FindObjectOfType on first use and cached; yields null if no SignalR
        /// component is in the scene.
        /// </summary>
        public static SignalR Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<SignalR> ();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set true by the Connected and Reconnected handlers and false by Closed; Reconnecting and
        /// errors leave it unchanged.
        /// </summary>
        public static bool IsConnected { get; private set; }

        private Uri uri;
        private Connection connection;

        public Connection Connect (string serverAddress) {

            if (connection == null) {
                this.uri = new Uri (serverAddress + "/signalr");

                //create the hub connection class for PlayerHub class
                Hub playerHub = new Hub ("PlayerHub");

                connection = new Connection (this.uri, playerHub);

                // Adds the ZUMO version and auth headers to every request this connection sends.
                connection.AuthenticationProvider = new BellariaAuthenticator();

                connection.OnClosed += Connection_OnClosed;
                connection.OnConnected += Connection_OnConnected;
                connection.OnError += Connection_OnError;
                connection.OnNonHubMessage += Connection_OnNonHubMessage;
                connection.OnReconnected += Connection_OnReconnected;
                connection.OnReconnecting += Connection_OnReconnecting;
                connection.OnStateChanged += Connection_OnStateChanged;

                // Every request the connection sends gets a 30-second timeout.
                connection.RequestPreparator = (con, req, type) => {
                    req.Timeout = TimeSpan.FromSeconds (30);
                };

                //CallBack események regisztrálása
                connection["PlayerHub"].On("helloWorld", HelloWorld); //szerverről érkező callbackek, pl újrahívás, szerver frissítés a kliens felé, stb
                // Each name must match the method the server invokes on PlayerHub; the handler
                // gets the raw method call and deserializes its arguments itself.
                connection["PlayerHub"].On("updatePlayer", UpdatePlayer); //szerverről frissítjük a játékosunkat
                connection["PlayerHub"].On("updateMultipliers", UpdateMultipliers);
                connection["PlayerHub"].On("updateCups", UpdateCups);
                connection["PlayerHub"].On("cupEnded", CupEndedCallback);
                connection["PlayerHub"].On("eventEnded", EventEndedCallback);
            }

            if (connection.State != ConnectionStates.Connected && connection.State != ConnectionStates.Connecting) {
                connection.Open ();
            }

            return connection;
        }
        /// <summary>
        /// Uses connection directly, so Connect must have run; the updated Player comes back
        /// through ResetStatsCallback.
        /// </summary>
        public void ResetStats()
        {
            connection["PlayerHub"].Call("ResetStats", ResetStatsCallback);

        }
        /// <summary>
        /// Goes through the REST StatsApi, not the hub; the player id comes from
        /// MobileApp.AzureUserId and paidType is sent as the change type.
        /// </summary>
        public void UpdateStats(StatsTransaction stats,StatsChangeType paidType)
        {

            RaceCentralClient.StatsApi.UpdateStatsByApi(new PlayerStats()
            {
             id = MobileApp.AzureUserId,
            coins = stats.Coins,
            tickets = stats.Tickets,
            experience = stats.Experience,
            leaguePoints=stats.LeaguePoints,
                 type=paidType

             },UpdateStatsApiCallback);
        }
        /// <summary>
        /// The REST reply is a JSON string holding a pair: FirstItem, a string, goes to
        /// OnStatsUpdated and SecondItem, the Player, to OnPlayerUpdated, in that order, so stats
        /// listeners run before player listeners.
        /// </summary>
        private void UpdateStatsApiCallback(Result<string> message)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<CustomQuery<string, Player>>>(message.Data);
            if (OnStatsUpdated != null)
                OnStatsUpdated.Invoke(deserializedSignalrResult.Data.FirstItem);

            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data.SecondItem);
        }
        public void GetClock()
        {
            connection["PlayerHub"].Call("GetClock", GetClockCallback);
        }
        /// <summary>
        /// Fetched over REST for one slot; the reply is a pair of slot and coin count.
        /// </summary>
        public void GetMapCoins(int slot)
        {
            RaceCentralClient.MapApi.GetMapCoinsByApi(slot, GetMapCoinsApiCallback);
        }
        public void ClaimRewards()
        {

        }
      
        private void GetMapCoinsApiCallback(Result<string> message)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<CustomQuery<int, int>>>(message.Data);
            if (OnMapCoinsReceived != null)
                OnMapCoinsReceived.Invoke(deserializedSignalrResult.Data.FirstItem, deserializedSignalrResult.Data.SecondItem);
        }
        private void SignalRAsyncHandler<T>(Hub hub, ClientMessage clientMessage, ResultMessage resultMessage) where T:class
        {
            Result<T> result = new Result<T>();
            result.Data = Serialization.JSON.DeserializeSignalrResponse<T>(resultMessage);

        }
        /// <summary>
        /// GameManager.Now is assigned before the event fires, so listeners that read it already
        /// see the server time.
        /// </summary>
        private void GetClockCallback(Hub hub, ClientMessage clientMessage, ResultMessage message)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<DateTime>>(message);
            GameManager.Now= deserializedSignalrResult.Data;
            if (OnClockUpdated != null)
                OnClockUpdated(deserializedSignalrResult.Data);
        }

        /// <summary>
        /// Same payload as GetMapCoinsApiCallback, read from a hub result instead of a REST string.
        /// </summary>
        private void GetMapCoinsCallback(Hub hub, ClientMessage clientMessage, ResultMessage message)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<CustomQuery<int, int>>>(message);
            if (OnMapCoinsReceived != null)
                OnMapCoinsReceived.Invoke(deserializedSignalrResult.Data.FirstItem, deserializedSignalrResult.Data.SecondItem);
        }
        private void UpdateStatsCallback(Hub hub, ClientMessage clientMessage, ResultMessage message) {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<CustomQuery<string, Player>>>(message);
            if (OnStatsUpdated != null)
                OnStatsUpdated.Invoke(deserializedSignalrResult.Data.FirstItem);

            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data.SecondItem);
        }
        private void UpdatePlayerCallback(Hub hub, ClientMessage clientMessage, ResultMessage message) {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<Player>>(message);
            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data);

        }
      
   
        private void ResetStatsCallback(Hub hub, ClientMessage clientMessage, ResultMessage message)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<Player>>(message);
            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data);
        }
        /// <summary>
        /// Logs the first argument, so the server must send at least one; an empty argument list
        /// throws.
        /// </summary>
        public void HelloWorld(Hub hub, MethodCallMessage methodCall) {
            Debug.Log("Hello from playerhub!");
            Debug.Log(methodCall.Arguments[0]);
        }

        public void UpdatePlayer(Hub Hub, MethodCallMessage methodCall) {

            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<Player>>(methodCall);
            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data);

        }
        /// <summary>
        /// Raises OnPlayerUpdated for a Player already in hand, with no network traffic, so local
        /// changes reach the same listeners as server pushes.
        /// </summary>
        public void UpdatePlayerNoSignal(Player message)
        {
            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(message);
        }
        public void UpdateMultipliers(Hub Hub, MethodCallMessage methodCall)
        {
            var deserializedSignalrResult= Serialization.JSON.DeserializeSignalrResponse<Result<MultiplierData>>(methodCall);

            if (OnMultiplierUpdatedEvent != null)
                OnMultiplierUpdatedEvent.Invoke(deserializedSignalrResult.Data);

        }
        /// <summary>
        /// Parses a JSON string into the same Result&lt;MultiplierData&gt; the hub sends, so
        /// sources outside SignalR can feed OnMultiplierUpdatedEvent.
        /// </summary>
        public void UpdateMultipliersNoSignal(string data)
        {
            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<MultiplierData>>(data);

            if (OnMultiplierUpdatedEvent != null)
                OnMultiplierUpdatedEvent.Invoke(deserializedSignalrResult.Data);

        }
        /// <summary>
        /// The payload is ignored; listeners only learn that a cup ended.
        /// </summary>
        public void CupEndedCallback(Hub Hub, MethodCallMessage methodCall) {
            if (OnCupEnded != null)
                OnCupEnded.Invoke();
        }
        public void EventEndedCallback(Hub Hub, MethodCallMessage methodCall) {

            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<EventPreview>>(methodCall);

            if (OnEventEnded != null)
                OnEventEnded.Invoke(deserializedSignalrResult.Data);
        }
     
        /// <summary>
        /// Reads a Player, not cup data, and raises OnPlayerUpdated, so cup changes reach listeners
        /// as a whole updated player.
        /// </summary>
        public void UpdateCups(Hub Hub, MethodCallMessage methodCall) {


            var deserializedSignalrResult = Serialization.JSON.DeserializeSignalrResponse<Result<Player>>(methodCall);
            if (OnPlayerUpdated != null)
                OnPlayerUpdated.Invoke(deserializedSignalrResult.Data);

        }
         
        #region events

        private void Connection_OnClosed(Connection connection) {
            IsConnected = false;

            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);
        }

        private void Connection_OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState) {

        }

        private void Connection_OnReconnecting(Connection connection) {

            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);

        }

        private void Connection_OnReconnected(Connection connection) {
            IsConnected = true;
            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);
        }

        /// <summary>
        /// Non-hub messages and errors only forward the current state; their content is dropped.
        /// </summary>
        private void Connection_OnNonHubMessage(Connection connection, System.Object data) {
            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);
        }

        private void Connection_OnError(Connection connection, string error) {
            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);
        }

        /// <summary>
        /// Listeners are notified first, then BellariaGameService is started, so game services
        /// connect only once the hub is up.
        /// </summary>
        private void Connection_OnConnected(Connection connection) {
            IsConnected = true;
            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged.Invoke(connection.State);

            Bellaria.GameServices.BellariaGameService.Instance.ConnectToService();
        }
        #endregion events

        /// <summary>
        /// Unity calls this when the component is destroyed, which closes the connection.
        /// </summary>
        public void OnDestroy() {
            Disconnect();
        }


        /// <summary>
        /// Does nothing before Connect; the Connection object is kept, so a later Connect reopens
        /// the same one with its handlers.
        /// </summary>
        public void Disconnect() {

            if (connection != null) {
                connection.Close();
            }
        }
        #region delegates

        public delegate void PlayerUpdatedEventHandler(Player player);
        public delegate void MultiplierUpdatedEventHandler(MultiplierData multiplier);
        public delegate void StatsUpdatedEventHandler(string id);
        public delegate void ConnectionStateChanged(ConnectionStates connectionState);
        public delegate void CupEnded();
        public delegate void EventEnded(EventPreview eventPreview);
        public delegate void ClockUpdated(DateTime newClock);
        public delegate void MapCoinsReceived(int slot,int coins);
        #endregion delegates

        #region events

        /// <summary>
        /// These events are static and outlive any subscriber, so components must remove their
        /// handlers; each raise checks for null, so firing with no subscribers does nothing.
        /// </summary>
        public static event PlayerUpdatedEventHandler OnPlayerUpdated;
        public static event MultiplierUpdatedEventHandler OnMultiplierUpdatedEvent;
        public static event StatsUpdatedEventHandler OnStatsUpdated;

        public static event ConnectionStateChanged OnConnectionStateChanged;
        public static event CupEnded OnCupEnded;
        public static event EventEnded OnEventEnded;
        public static event ClockUpdated OnClockUpdated;
        public static event MapCoinsReceived OnMapCoinsReceived;
        #endregion events

    }
    /// <summary>
    /// Authenticates by headers alone: IsPreAuthRequired is false and the start and result methods
    /// are empty.
    /// </summary>
    class BellariaAuthenticator : BestHTTP.SignalR.Authentication.IAuthenticationProvider
    {
        #region events
        public event BestHTTP.SignalR.Authentication.OnAuthenticationSuccededDelegate OnAuthenticationSucceded;

        public event BestHTTP.SignalR.Authentication.OnAuthenticationFailedDelegate OnAuthenticationFailed;
        #endregion

        #region properties
        public bool IsPreAuthRequired { get { return false; } }
        #endregion

        #region methods
        public void StartAuthentication()
        {
           
        }

        /// <summary>
        /// Runs for each request; ZUMO-API-VERSION is always sent, X-ZUMO-AUTH only once MobileApp
        /// holds a token, so requests before login go out without it.
        /// </summary>
        public void PrepareRequest(BestHTTP.HTTPRequest request, BestHTTP.SignalR.RequestTypes type)
        {
            request.AddHeader("ZUMO-API-VERSION", "2.0.0");
            if(Azure.MobileApp.AuthenticationToken != null)
                request.AddHeader("X-ZUMO-AUTH", Azure.MobileApp.AuthenticationToken);
        }

        private void AuthenticationSucceededHandler()
        {
            
        }

        private void AuthenticationFailedHandler()
        {
            
        }
        #endregion
    }
}
