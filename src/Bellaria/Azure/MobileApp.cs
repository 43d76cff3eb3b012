/*
 * Keeps a persistent Unity singleton that connects the game client to its backend. An
 * initialization coroutine probes a test endpoint and waits briefly for the license result
 * requested in OnEnable. It then either logs in with stored credentials or registers a generated
 * account; registration saves the credentials to PlayerPrefs and chains into login. A successful
 * login stores the returned user, whose token SetRequestHeaders then adds to each later request.
 * Generic Post, Get and Delete helpers build requests against the current server address and keep
 * each caller's callback in a static dictionary keyed by request, and CallbackHandler turns the
 * response into a Result and hands it back. Failed probes and logins are retried a few times
 * before OnFailedConnection fires or a popup is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace Bellaria.Azure
{
    public class MobileApp : MonoBehaviour
    {
        #region Api

        /// <summary>
        /// Copied into every AuthRequest built by LoadCredentials, Register and OnRegisterCallback.
        /// </summary>
        public const string API_VERSION = "1.2.0";
        public const int LOGIN_VERSION = 10;

        #endregion

        /// <summary>
        /// Pending callbacks, keyed by the request object that CallbackHandler later receives as
        /// sender. Values are typed object because each entry holds an
        /// Action&lt;Result&lt;T&gt;&gt; with its own T, which CallbackHandler casts back. An entry
        /// is removed only when a response for its key arrives.
        /// </summary>
        private static Dictionary<BestHTTP.HTTPRequest, object> requests = new Dictionary<BestHTTP.HTTPRequest, object>();

        #region Singleton

        private static MobileApp _instance;

        /// <summary>
        /// Finds the scene's MobileApp on first access and caches it, returning null if none
        /// exists. Unity's null comparison also treats a destroyed instance as null, so that case
        /// triggers a new search.
        /// </summary>
        public static MobileApp Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<MobileApp>();
                }

                return _instance;
            }
        }

        #endregion

        #region Server Config

        /// <summary>
        /// Prefers the address recorded from a register or login reply. Until one is set, it falls
        /// back to azureEndPoints[EndPointIndex], and this class never changes that index from 0.
        /// Callers append "api/..." directly, so the value must end with a slash.
        /// </summary>
        public static string CurrentServerAddress
        {
            get
            {
                if (string.IsNullOrEmpty(ActualServerAddress))
                {
                    return azureEndPoints[EndPointIndex];
                }

                return ActualServerAddress;
            }
        }

        private static string ActualServerAddress;

        /// <summary>
        /// Write-once: only the first non-empty value is kept, and later assignments are ignored. A
        /// non-empty URL from the registration reply therefore wins over the one from the following
        /// login. Assigning null or empty while unset keeps the fallback endpoint.
        /// </summary>
        public static string SetActualServerAddress
        {
            set
            {
                if (string.IsNullOrEmpty(ActualServerAddress))
                {
                    ActualServerAddress = value;
                }
            }
        }

        private static int EndPointIndex = 0;

        /// <summary>
        /// Builds a new array on each read; EndPointIndex selects from it by position.
        /// </summary>
        private static string[] azureEndPoints
        {
            get
            {
                string[] serverAddresses = new string[]
                {
                    "https://game-a.example/",
                    "https://demo.example/",
                    "https://game.example/",
                    "http://localhost:55628/"
                };

                return serverAddresses;
            }
        }

        #endregion

        #region Properties

        public static string AzureUserId { get; private set; }
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Set by each Initialize run from the probe outcome and reported through OnConnectedEvent.
        /// </summary>
        public static bool IsMobileAppConnected { get; private set; }
        /// <summary>
        /// Becomes true in OnLoginCallback once a reply carries a non-empty UserId.
        /// </summary>
        public static bool IsLoggedIn { get; private set; }
        /// <summary>
        /// Only valid after a successful login; before that MobileAppUser is null and reading this
        /// throws.
        /// </summary>
        public static string AuthenticationToken { get { return MobileAppUser.AuthenticationToken; } }

        /// <summary>
        /// Counts consecutive failed probes. It shortens the next probe's timeout and goes back to
        /// 0 after the fourth failure.
        /// </summary>
        private int initAttempts = 0;
        /// <summary>
        /// Counts failed login callbacks. Below 4, the whole Initialize sequence is rerun; at 4, an
        /// error popup is shown.
        /// </summary>
        private int loginAttempts = 0;

        /// <summary>
        /// User from the last successful login; while it is non-null, SetRequestHeaders sends its
        /// token.
        /// </summary>
        private static MobileAppUser MobileAppUser { get; set; }

        /// <summary>
        /// Set only from the registration reply; returning users log in with LoadCredentials
        /// instead.
        /// </summary>
        public AuthRequest Credentials { get; set; }

        /// <summary>
        /// Reads and decrypts the stored credentials on each access. With no saved key, PlayerPrefs
        /// returns an empty string, so this yields false and Initialize registers instead of
        /// logging in.
        /// </summary>
        private bool RegisteredUser
        {
            get
            {
                if (string.IsNullOrEmpty(LoadCredentials().UserId))
                {
                    return false;
                }

                return true;
            }
        }

        #region Event Params

        public delegate void ConnectedEventHandler(bool value);
        public delegate void LoginEvent(MobileAppUser user);
        public delegate void RegisterEvent(bool value);
        public delegate void FailedConnection(string message);

        /// <summary>
        /// Raised at the end of each Initialize run, including failed runs that schedule a retry,
        /// so listeners can see false several times before a final outcome.
        /// </summary>
        public static event ConnectedEventHandler OnConnectedEvent;
        /// <summary>
        /// Raised with true before the follow-up login is sent, or with false after the
        /// registration error popup.
        /// </summary>
        public static event RegisterEvent OnRegistered;
        public static event LoginEvent OnLogin;
        /// <summary>
        /// Raised after four consecutive failed probes, with the localized message of the last
        /// failure.
        /// </summary>
        public static event FailedConnection OnFailedConnection;

        #endregion

        #endregion

        #region Tutorial Trackset ID

        /// <summary>
        /// Level ids of three tutorial sets, checked by IsATutorialLevel.
        /// </summary>
        private static readonly string[] A_TUTORIAL_TRACKSET = new string[]
        {
            "fae50a10-e7fe-4335-a361-c10b90c3ed05",
            "6941bec0-50a1-4e57-8e25-bf4a7ad79c3d",
            "e8d08508-a22e-4459-81e1-4709e3fce850"
        };

        private static readonly string[] B_TUTORIAL_TRACKSET = new string[]
        {
            "7c3d6718-06ef-46db-89cf-ac28225e6312",
            "05002446-0fa1-40e7-b81a-4c3ab8025fea",
            "7bd71679-1f5a-4af5-991e-1047bb2ab4fc"
        };

        private static readonly string[] C_TUTORIAL_TRACKSET = new string[]
        {
            "e557811c-c238-496c-851b-e8dc3c16817c",
            "7d6a4b3f-6927-412a-9409-05c6aba96cdf",
            "0adaf0e1-8838-4176-a5b7-c407522cf929"
        };

        /// <summary>
        /// These getters return the arrays themselves; readonly protects only the fields, so
        /// writing into a returned array changes what IsATutorialLevel matches.
        /// </summary>
        public static string[] ATutorialTrackset
        {
            get { return A_TUTORIAL_TRACKSET; }
        }

        public static string[] BTutorialTrackset
        {
            get { return B_TUTORIAL_TRACKSET; }
        }

        public static string[] CTutorialTrackset
        {
            get { return C_TUTORIAL_TRACKSET; }
        }

        /// <summary>
        /// Checks the sets in the order A, B, C and returns "a", "b" or "c" for the first set
        /// containing levelId, or null when none does. For example, the second id of the B set
        /// gives "b". The comparison is ordinal and case-sensitive, and a null levelId matches
        /// nothing.
        /// </summary>
        public string IsATutorialLevel(string levelId)
        {
            string ret = null;

            for (int i = 0; i < A_TUTORIAL_TRACKSET.Length; i++)
            {
                if (A_TUTORIAL_TRACKSET[i].Equals(levelId))
                {
                    return "a";
                }
            }

            for (int i = 0; i < B_TUTORIAL_TRACKSET.Length; i++)
            {
                if (B_TUTORIAL_TRACKSET[i].Equals(levelId))
                {
                    return "b";
                }
            }

            for (int i = 0; i < C_TUTORIAL_TRACKSET.Length; i++)
            {
                if (C_TUTORIAL_TRACKSET[i].Equals(levelId))
                {
                    return "c";
                }
            }

            return ret;
        }

        #endregion

        #region PlayerPrefKeys

        /// <summary>
        /// Text stored under IS_MOBILE; LoadCredentials reads any other value, including a missing
        /// key, as false.
        /// </summary>
        private const string TRUE = "TRUE";
        private const string FALSE = "FALSE";

        private const string IS_MOBILE = "IS_MOBILE";
        private const string USER_ID = "USER_ID";
        private const string PASSWORD = "PASSWORD";

        private const string PREVIOUS_ENVIRONMENT = "PREVIOUS_ENVIRONMENT";
        private const string PREVIOUS_API_VERSION = "API_VERSION";
        private const string CURRENT_ENVIRONMENT = "PROD";

        #endregion

        #region LegitResult

        /// <summary>
        /// Outcome of the license request. Ok lets Initialize log in or register; Pirate and Retry
        /// each show a notification instead.
        /// </summary>
        enum LegitResult
        {
            Ok,
            Retry,
            Pirate
        }

        /// <summary>
        /// Null means no license answer yet; OnEnable sets it so, and LicenceRequestResult fills it
        /// in.
        /// </summary>
        private LegitResult? legitResult = LegitResult.Ok;

        #endregion

        public static string CurrentEnvironment
        {
            get { return CURRENT_ENVIRONMENT; }
        }
        public static string VersionString
        {
            get { return VERSION_STRING; }
        }

        private const string VERSION_STRING = "2.0.6";

        bool firstAttempt = true;

        /// <summary>
        /// Clearing legitResult makes Initialize wait for this request's answer. Subscribing before
        /// the request starts means a result raised during StartLicenseRequest still reaches the
        /// handler.
        /// </summary>
        private void OnEnable()
        {
            legitResult = null;

            AN_LicenseManager.OnLicenseRequestResult += LicenceRequestResult;
            AN_LicenseManager.Instance.StartLicenseRequest();
            Debug.Log("AN_LicenseManager.Instance.StartLicenseRequest() called");
        }

        /// <summary>
        /// Stops delivery to this component; enabling it again starts a fresh request.
        /// </summary>
        private void OnDisable()
        {
            AN_LicenseManager.OnLicenseRequestResult -= LicenceRequestResult;
        }

        /// <summary>
        /// OK and RETRY map to their own values, and every other status code becomes Pirate.
        /// </summary>
        private void LicenceRequestResult(AN_LicenseRequestResult result)
        {
            Debug.Log("LicenceRequestResult callback reached, result: " + result);
            switch (result.Status)
            {
                case AN_LicenseStatusCode.OK:
                    Debug.Log("LegitResult.Ok");
                    legitResult = LegitResult.Ok;
                    break;
                case AN_LicenseStatusCode.RETRY:
                    Debug.Log("LegitResult.Retry");
                    legitResult = LegitResult.Retry;
                    break;
                default:
                    Debug.Log("LegitResult.Pirate");
                    legitResult = LegitResult.Pirate;
                    break;
            }
        }

        #region Unity Functions

        /// <summary>
        /// Keeps the object across scene loads, so its coroutines, pending Invoke calls and license
        /// subscription go on.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Called by name through Invoke, so renaming it breaks TryInitialization and the probe
        /// retry.
        /// </summary>
        void LateStart()
        {
            StartCoroutine(Initialize());
        }

        #endregion

        /// <summary>
        /// The first call defers Initialize by 0.1 seconds. Later calls stop every coroutine on
        /// this component, including a running Initialize and its license wait, and start a new one
        /// at once.
        /// </summary>
        public void TryInitialization()
        {
            if (firstAttempt)
            {
                firstAttempt = false;
                this.Invoke("LateStart", 0.1f);
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(Initialize());
            }
        }

        /// <summary>
        /// Probes api/test/. On failure it picks a localized message and retries or gives up. On
        /// success it marks the client connected, waits for the license answer, and then chooses
        /// login, registration or a notification.
        /// </summary>
        private IEnumerator Initialize()
        {
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(CurrentServerAddress + "api/test/"));

            // Attempts one to four get timeouts of 15, 14, 13 and 12 seconds.
            request.Timeout = TimeSpan.FromSeconds(15 - this.initAttempts);

            request.Send();

            // StartCoroutine accepts the request as an enumerator, so this yield pauses until the
            // request completes.
            yield return StartCoroutine(request);

            // Only the state is checked, so a reply with an error status code still counts as
            // reachable.
            if (request.State != BestHTTP.HTTPRequestStates.Finished)
            {
                string errorMessage = string.Empty;

                // A request timeout maps to the maintenance text, transport errors and connection
                // timeouts to the check-connection text, and any other state to the generic text.
                if (request.State == BestHTTP.HTTPRequestStates.TimedOut)
                {
                    errorMessage = Localization.BellariaLanguageManager.GetText("Backend.UnderMaintenance");
                }
                else if(request.State == BestHTTP.HTTPRequestStates.Error)
                {
                    errorMessage = Localization.BellariaLanguageManager.GetText("Backend.CheckConnection");
                }
                else if(request.State == BestHTTP.HTTPRequestStates.ConnectionTimedOut)
                {
                    errorMessage = Localization.BellariaLanguageManager.GetText("Backend.CheckConnection");
                }
                else
                {
                    errorMessage = Localization.BellariaLanguageManager.GetText("Backend.UnexpectedError");
                }

                this.initAttempts++;

                Debug.Log(errorMessage);

                MobileApp.IsMobileAppConnected = false;

                // Four attempts in total. Resetting the counter on the last one lets a later
                // TryInitialization start again at 15 seconds.
                if (this.initAttempts < 4)
                {
                    this.Invoke("LateStart", 0.1f);
                }
                else
                {
                    this.initAttempts = 0;

                    if (MobileApp.OnFailedConnection != null)
                        MobileApp.OnFailedConnection(errorMessage);
                }
            }
            else
            {
                // Only reachability matters, so the probe response is released at once.
                request.Dispose();
                request = null;

                IsMobileAppConnected = true;

                float timer = 0f;

                //Wait until license callback
                while (legitResult == null && timer < 5f)
                {
                    // Unscaled time keeps the five-second limit in real seconds, even when
                    // Time.timeScale is zero.
                    timer += Time.unscaledDeltaTime;
                    yield return null;
                }

                timer = 0f;

                // If no answer came within five seconds, legitResult is still null and matches
                // none of these branches. Neither login nor registration starts, yet
                // OnConnectedEvent below still reports true.
                if (legitResult != null && legitResult == LegitResult.Ok)
                {
                    // Returning players log in with the saved credentials. Otherwise a new account
                    // is registered, and OnRegisterCallback then logs in with it.
                    if (this.RegisteredUser)
                    {
                        Login(LoadCredentials(), OnLoginCallback);
                    }
                    else
                    {
                        Register(OnRegisterCallback);
                    }
                }
                else if (legitResult == LegitResult.Pirate)
                {
                    // The button of this popup opens the store page through
                    // VersionMismatchCallback.
                    RaceCentral.UI.PopupManager.ShowNotification(string.Empty,
                        "Update your client!",
                        RaceCentral.UI.PopupType.Information,
                        VersionMismatchCallback,
                        RaceCentral.Enums.Size.Medium);
                }
                else if (legitResult == LegitResult.Retry)
                {
                    // The button of this popup asks the client for a soft reset.
                    RaceCentral.UI.PopupManager.ShowNotification(string.Empty,
                        "Couldn't validate version! Restart the game",
                        RaceCentral.UI.PopupType.Information,
                        RestartCallback,
                        RaceCentral.Enums.Size.Medium);
                }
            }

            if (MobileApp.OnConnectedEvent != null)
                MobileApp.OnConnectedEvent(MobileApp.IsMobileAppConnected);
        }

        public void Post(string api)
        {
            Post<object, object>(api, null, null);
        }

        public void Post<T>(string api, T item) where T : class
        {
            Post<T, object>(api, item, null);
        }

        public void Post<T>(string api, Action<Result<T>> callback = null)
        {
            Post<object, T>(api, null, callback);
        }

        /// <summary>
        /// A null callback means fire-and-forget: the request is sent, nothing is stored, and its
        /// response is ignored.
        /// </summary>
        public void Post<T, Y>(string api, T item, Action<Result<Y>> callback) where T : class
        {
            InvokeApiAsync<T, Y>(api, item, callback);
        }

        /// <summary>
        /// query is appended to the path as-is, so it must carry its own separator. For example,
        /// Get("scores/", "?id=5", cb) requests &lt;server&gt;api/scores/?id=5.
        /// </summary>
        public void Get<T>(string api, string query, Action<Result<T>> callback)
        {
            InvokeApiGetAsync<T>(api, query, callback);
        }

        public void Get<T>(string api, Action<Result<T>> callback)
        {
            Get<T>(api, string.Empty, callback);
        }

        public void Delete<T>(string api, string query, Action<Result<T>> callback)
        {
            InvokeApiDeleteAsync<T>(api, query, callback);
        }

        public void Delete<T>(string api, Action<Result<T>> callback)
        {
            Delete<T>(api, string.Empty, callback);
        }

        private void InvokeApiAsync<T, Y>(string api, T item, Action<Result<Y>> callback) where T : class
        {
            CreatePostRequest<T, Y>(api, item, callback);
        }

        private void InvokeApiGetAsync<T>(string api, string query, Action<Result<T>> callback)
        {
            CreateGetRequest<T>(api, query, callback);
        }

        private void InvokeApiDeleteAsync<T>(string api, string query, Action<Result<T>> callback)
        {
            CreateDeleteRequest<T>(api, query, callback);
        }

        #region Private Functions

        #region Credentials

        /// <summary>
        /// The user id is stored as given and the password is encrypted first. If encryption
        /// throws, a fatal error is shown and the password is written as given.
        /// </summary>
        protected void SaveCredentials(AuthRequest request)
        {
            PlayerPrefs.SetString(USER_ID, request.UserId);

            string value = request.Password;
            
            try
            {
                value = Security.AES.Encrypt(request.Password, "YOUR_ENCRYPTION_KEY");
            }
            catch (Exception e)
            {
                ErrorManager.ShowFatalError("couldn't save player data: " + e.Message, string.Empty);
            }

            PlayerPrefs.SetString(PASSWORD, value);
            PlayerPrefs.SetString(IS_MOBILE, (request.IsMobile) ? TRUE : FALSE);
        }

        /// <summary>
        /// Builds a complete login body from the saved id and password plus the current platform
        /// and version constants; Email and ServerUrl stay null.
        /// </summary>
        protected AuthRequest LoadCredentials()
        {
            string userId = PlayerPrefs.GetString(USER_ID);
            string pwd = PlayerPrefs.GetString(PASSWORD);
            try
            {
                pwd = Security.AES.Decrypt(pwd, "YOUR_ENCRYPTION_KEY");
            }
            catch (Exception e)
            {
                // When decryption throws, the stored text itself is used as the password, after a
                // fatal error is shown.
                ErrorManager.ShowFatalError(e.Message, "Error");
                pwd = PlayerPrefs.GetString(PASSWORD);
            }
            
            AuthRequest request = new AuthRequest()
            {
                UserId = userId,
                Password = pwd,
                IsMobile = PlayerPrefs.GetString(IS_MOBILE) == TRUE ? true : false,
                Platform = Utilities.GetPlatform(),
                ApiVersion = API_VERSION,
                LoginVersion = LOGIN_VERSION,
            };

            return request;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Success needs a result flagged Success whose user has a non-empty UserId. The user, id,
        /// flag and server address are stored before OnLogin fires, so handlers can already send
        /// authenticated requests.
        /// </summary>
        protected void OnLoginCallback(Result<MobileAppUser> request)
        {
            if (request != null && request.Success && request.Data != null && !string.IsNullOrEmpty(request.Data.UserId))
            {
                MobileAppUser = request.Data;
                AzureUserId = request.Data.UserId;
                IsLoggedIn = true;
                SetActualServerAddress = request.Data.ServerUrl;

                if (OnLogin != null)
                {
                    OnLogin(MobileAppUser);
                }
            }
            else
            {
                // A failure reruns the whole Initialize sequence, including the probe and the
                // license wait, rather than resending only the login.
                loginAttempts++;

                if (loginAttempts < 4)
                {
                    Debug.LogError("Login failed! Trying again...");
                    StartCoroutine(Initialize());
                    return;
                }
                else
                {
                    // The error text is parsed as BadRequest JSON to show its Message. With no
                    // error object or no parsed result, the generic localized text is shown.
                    BadRequest bf = (request != null && request.Error != null) ? Bellaria.Serialization.JSON.DeserializeObject<BadRequest>(request.Error.Message) : null;
                    RaceCentral.UI.PopupManager.ShowNotification(string.Empty,
                    bf != null ? bf.Message : Localization.BellariaLanguageManager.GetText("Backend.UnexpectedError"),
                    RaceCentral.UI.PopupType.Error,
                    VersionMismatchCallback,
                    RaceCentral.Enums.Size.Medium);
                }
            }
        }

        /// <summary>
        /// Success here needs only a non-empty UserId in the returned data. The reply becomes
        /// Credentials with the client's version constants, is saved to PlayerPrefs, and is then
        /// used to log in.
        /// </summary>
        protected void OnRegisterCallback(Result<AuthRequest> request)
        {
            if (request != null && request.Data != null && !string.IsNullOrEmpty(request.Data.UserId))
            {
                Credentials = request.Data;
                Credentials.ApiVersion = API_VERSION;
                Credentials.LoginVersion = LOGIN_VERSION;
                SaveCredentials(request.Data);

                if (OnRegistered != null)
                {
                    OnRegistered(true);
                }

                // Set before Login, so the login request already goes to the address returned by
                // registration.
                SetActualServerAddress = request.Data.ServerUrl;

                Login(Credentials, OnLoginCallback);
            }
            else
            {
                // Same parsing as in OnLoginCallback, but with no retry: a failed registration
                // ends with this popup and OnRegistered(false).
                BadRequest bf = (request != null && request.Error != null) ? Bellaria.Serialization.JSON.DeserializeObject<BadRequest>(request.Error.Message) : null;
                RaceCentral.UI.PopupManager.ShowNotification(string.Empty,
                bf != null ? bf.Message : Localization.BellariaLanguageManager.GetText("Backend.UnexpectedError"),
                RaceCentral.UI.PopupType.Error,
                VersionMismatchCallback,
                RaceCentral.Enums.Size.Medium);

                if (OnRegistered != null)
                {
                    OnRegistered(false);
                }
            }
        }

        /// <summary>
        /// Opens the game's store page; it also serves as the button action of the login and
        /// registration error popups.
        /// </summary>
        private void VersionMismatchCallback()
        {
            Application.OpenURL("market://details?id=com.example.game");
        }

        private void RestartCallback()
        {
            RaceCentralClient.Instance.SoftReset();
        }

        #endregion

        #region Register & Login

        /// <summary>
        /// Creates an anonymous account from a generated id and password. The reply goes to
        /// OnRegisterCallback, which saves these credentials and logs in.
        /// </summary>
        private void Register(Action<Result<AuthRequest>> callback = null)
        {
            AuthRequest request = new AuthRequest()
            {
                UserId = Utilities.GenerateId(),
                Password = Utilities.GenerateId(),
                IsMobile = true,
                ApiVersion = API_VERSION,
                LoginVersion = LOGIN_VERSION,
                Platform = Utilities.GetPlatform()
            };

            InvokeApiAsync<AuthRequest, AuthRequest>("register/", request, OnRegisterCallback);
        }

        #endregion

        #region HTTP Handling

        #region POST

        /// <summary>
        /// The URL is CurrentServerAddress + "api/" + api; for example, "login/" gives
        /// &lt;server&gt;api/login/. A non-null item is serialized to JSON and sent as UTF-8 bytes.
        /// The callback is stored under the object Send returns, which CallbackHandler&lt;Y&gt;
        /// later looks up as its sender.
        /// </summary>
        private void CreatePostRequest<T, Y>(string api, T item, Action<Result<Y>> callback) where T : class
        {
            using (BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(CurrentServerAddress + "api/" + api), BestHTTP.HTTPMethods.Post, CallbackHandler<Y>))
            {
                SetRequestHeaders(request);

                if (item != null)
                {
                    request.RawData = Encoding.UTF8.GetBytes(Bellaria.Serialization.JSON.SerializeObject(item));
                }

                if (callback != null)
                {
                    requests.Add(request.Send(), callback);
                }
                else
                {
                    request.Send();
                }
            }
        }

        #endregion

        #region GET

        /// <summary>
        /// Builds the URL as CreatePostRequest does, with the query appended right after api, and
        /// sends no body.
        /// </summary>
        private void CreateGetRequest<T>(string api, string query, Action<Result<T>> callback)
        {
            string _api = api;

            if (!string.IsNullOrEmpty(query))
            {
                _api += query;
            }

            using (BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(CurrentServerAddress + "api/" + _api), BestHTTP.HTTPMethods.Get, CallbackHandler<T>))
            {
                SetRequestHeaders(request);

                if (callback != null)
                {
                    requests.Add(request.Send(), callback);
                }
                else
                {
                    request.Send();
                }
            }
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Same URL building as CreateGetRequest, using the DELETE method.
        /// </summary>
        private void CreateDeleteRequest<T>(string api, string query, Action<Result<T>> callback)
        {
            string _api = api;

            if (!string.IsNullOrEmpty(query))
            {
                _api += query;
            }

            using (BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(CurrentServerAddress + "api/" + _api), BestHTTP.HTTPMethods.Delete, CallbackHandler<T>))
            {
                SetRequestHeaders(request);

                if (callback != null)
                {
                    requests.Add(request.Send(), callback);
                }
                else
                {
                    request.Send();
                }
            }
        }
        #endregion        

        /// <summary>
        /// Sets JSON accept and content types and the backend's API version header on each request.
        /// The auth token header is added only after the first successful login, so register and
        /// initial login calls go without it.
        /// </summary>
        private void SetRequestHeaders(BestHTTP.HTTPRequest request)
        {
            request.AddHeader("Accept", "application/json");
            request.AddHeader("ZUMO-API-VERSION", "2.0.0");

            if (MobileAppUser != null)
            {
                request.AddHeader("X-ZUMO-AUTH", MobileAppUser.AuthenticationToken);
            }

            request.AddHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// Posts the credentials to login/ and routes the MobileAppUser reply to callback; with a
        /// null callback the reply is dropped.
        /// </summary>
        private void Login(AuthRequest credentials, Action<Result<MobileAppUser>> callback = null)
        {
            InvokeApiAsync<AuthRequest, MobileAppUser>("login/", credentials, callback);
        }

        /// <summary>
        /// Runs for each request, whether or not a callback was stored. Requests without a
        /// dictionary entry are ignored. A successful response is deserialized into
        /// Result&lt;T&gt;, and any other outcome becomes a failure Result built from the body
        /// text.
        /// </summary>
        private void CallbackHandler<T>(BestHTTP.HTTPRequest sender, BestHTTP.HTTPResponse data)
        {
            // With a null sender the stored callback is not called. A null response is passed on
            // as a failure with empty text.
            if (sender != null)
            {
                object action;
                if (data != null && data.IsSuccess)
                {
                    if (requests.TryGetValue(sender, out action))
                    {
                        Result<T> result = Bellaria.Serialization.JSON.DeserializeHttpResponse<T>(data);

                        // Swallowing exceptions from the caller's callback ensures the entry is
                        // still removed below.
                        try
                        {
                            (action as Action<Result<T>>)(result);
                        }
                        catch (Exception) { }


                        requests.Remove(sender);
                    }
                }
                else
                {
                    if (requests.TryGetValue(sender, out action))
                    {
                        // The raw body is kept so callbacks can parse error JSON such as
                        // BadRequest.
                        Result<T> result = new Result<T>(data != null ? data.DataAsText : string.Empty);

                        try
                        {
                            (action as Action<Result<T>>)(result);
                        }
                        catch (Exception) { }

                        requests.Remove(sender);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
