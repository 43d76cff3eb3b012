/*
 * Drives the start scene's loading sequence: on the first run or after a reset it picks the
 * player's tour maps, loads the tutorial track data and requests mailbox messages, counting each
 * finished step. A static isInitialized flag makes later visits to the scene skip the full load
 * and only start the menu music. Login and connection events from LoginManager and MobileApp feed
 * the same progress counter, and each step raises a static event with its server response for
 * other listeners. The LoadingPhases setter moves the progress bar, and once maps, news and
 * tutorial are all flagged loaded it hides the bar and loads the menu music. A failed connection
 * shows an error popup whose callback asks the client for a soft reset.
 */
using Bellaria.Azure;
using RaceCentral;
using RaceCentral.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;

public class StartManager : MonoBehaviour
{
    public delegate void LevelLoadFinishedEventHandler(Result<System.Collections.Generic.List<TourMapPreview>> response);
    public static event LevelLoadFinishedEventHandler OnLevelLoadFinished;

    public delegate void CupLoadFinishedStartedEventHandler(Result<CupPreview> response);
    public static event CupLoadFinishedStartedEventHandler OnCupLoadFinished;

    public delegate void EventLoadFinishedStartedEventHandler(Result<EventPreview> response);
    public static event EventLoadFinishedStartedEventHandler OnEventLoadFinished;

    public delegate void TutorialLoadFinishedStartedEventHandler(Result<CustomQuery<MapData, GhostCarData>> response);
    public static event TutorialLoadFinishedStartedEventHandler OnTutorialLoadFinished;

    public delegate void MailLoadFinishedEventHandler(Result<Mailbox> response);
    public static event MailLoadFinishedEventHandler OnNewsLoadFinished;

    public GameObject GameManagerPrefab;
    public RaceCentral.UI.StartMenu StartMenu;

    private int maxPhases;
    /// <summary>
    /// Each set updates the bar to value / maxPhases * 100. For example, with maxPhases 4 the
    /// login, maps, tutorial and news increments give 25, 50, 75 and 100. Once IsReady is true,
    /// every further set hides the bar and calls LoadMenuMusic again.
    /// </summary>
    public int LoadingPhases
    {
        get
        {
            return _loadingPhases;
        }

        set
        {
            _loadingPhases = value;
            StartMenu.UpdateProgressionBar(((float)value / maxPhases) * 100);
            if (IsReady)
            {
                StartMenu.IsProgressBarVisible(false);
                MenuSoundManager.instance.LoadMenuMusic();
            }
        }
    }

    /// <summary>
    /// cupLoaded and eventLoaded are not part of this test.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return mapsLoaded && newsLoaded && tutorialLoaded ? true : false;
        }
    }
    private int _loadingPhases;
    private bool mapsLoaded;
    private bool newsLoaded;
    private bool cupLoaded;
    private bool eventLoaded;
    private bool tutorialLoaded;
    /// <summary>
    /// Static, so the value outlasts scene reloads and InitData can tell a repeat visit from the
    /// first one.
    /// </summary>
    private static bool isInitialized;

    // Use this for initialization
    void Awake()
    {
        Application.targetFrameRate = 60;

        if (!InitScene.Initialized)
        {
            GameManager.LoadScene("InitScene", true);
        }

        if (StartMenu == null)
        {
            StartMenu = FindObjectOfType<RaceCentral.UI.StartMenu>();
        }

        // This must be set in Awake, before OnEnable subscribes to the events and Start can
        // trigger any LoadingPhases update, because the setter divides by it.
        maxPhases = 4;
    }

    private void OnEnable()
    {
        LoginManager.OnPlayerLogin += LoginEventHandler;
        Bellaria.Azure.MobileApp.OnFailedConnection += FailedLoginEvent;
        // Two LoginEventHandler overloads exist; the compiler picks one by each event's delegate
        // type.
        Bellaria.Azure.MobileApp.OnLogin += LoginEventHandler;
        Bellaria.Azure.MobileApp.OnRegistered += RegisteredEventHandler;
    }

    private void OnDisable()
    {
        LoginManager.OnPlayerLogin -= LoginEventHandler;
        Bellaria.Azure.MobileApp.OnFailedConnection -= FailedLoginEvent;
        Bellaria.Azure.MobileApp.OnLogin -= LoginEventHandler;
        Bellaria.Azure.MobileApp.OnRegistered -= RegisteredEventHandler;
    }

    // Use this for initialization
    void Start()
    {
        if (!PlayerProgression.Initialized)
        {
            RaceCentral.System.DataUtils.InitGame();
        }

        if (GameObject.Find("GameManager") == null)
        {
            // The field is replaced by the spawned instance, which is then named so the Find check
            // above matches it on later visits.
            GameManagerPrefab = Instantiate(GameManagerPrefab);
            GameManagerPrefab.name = "GameManager";
        }

        if (RaceCentralClient.IsConnected)
        {
            InitData();
            // The hub that a reset closed is joined again.
            Bellaria.Azure.SignalR.Instance.Connect(Bellaria.Azure.MobileApp.CurrentServerAddress.TrimEnd('/'));
        }
        else
        {
            // When the client is not connected, the login and registration events handled below
            // drive loading instead of a direct InitData call.
            Bellaria.Azure.MobileApp.Instance.TryInitialization();
        }
    }

    private void LoginEventHandler(LoginPlayerResult result)
    {
        if (result != null)
        {
            InitData();

            PlayerProgression.LeagueMultiplier = result.MultiplierData.LeagueMultiplier;
            GameManager.CheckMultiplierData(PlayerProgression.GetLastBeatedBoss, PlayerProgression.LeagueMultiplier);
        }
    }

    private void InitData()
    {
        // The full load runs only on the first pass or after a reset. Otherwise only the menu
        // music starts, but mail is still requested below.
        if (!isInitialized || GameManager.IsReset)
        {
            PlayerProgression.CheckDailyBonus();

            if (PlayerProgression.ActiveTour == null)
            {
                // GetInt returns 0 for a missing key, so the tutorial tours A, B and C are given
                // in that order until each is marked done. After that a random tour of
                // Enums.TOUR_TRACK_COUNT tracks is requested.
                if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
                {
                    SetTutorialTour("A");
                }
                else if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
                {
                    SetTutorialTour("B");
                }
                else if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
                {
                    SetTutorialTour("C");
                }
                else
                {
                    RaceCentralClient.TourApi.GetRandom(Enums.TOUR_TRACK_COUNT, BaseLevelCallback);
                }
            }
            else
            {
                // When the saved tour already has map ids and map data, its previews go straight
                // to the backend handler with no request, and the maps step is counted at once.
                if (PlayerProgression.ActiveTour.MapIds != null && (PlayerProgression.ActiveTour.MapIds.Length > 0 && PlayerProgression.ActiveTour.MapDatas.Count > 0)) // ha az idk tomb nem üres, és a maps lista sem
                {
                    var mapList = new System.Collections.Generic.List<TourMapPreview>();

                    for (int i = 0; i < PlayerProgression.ActiveTour.MapDatas.Count; i++)
                    {
                        mapList.Add(PlayerProgression.ActiveTour.MapDatas[i]);
                    }

                    GameManagerBackendHandler.instance.SetTourTracks(mapList);

                    mapsLoaded = true;
                    LoadingPhases++;
                }
                else
                {
                    // When ids exist but either list is empty, the maps are fetched by id. With no
                    // ids, the tour is chosen as if none were active.
                    if (PlayerProgression.ActiveTour.MapIds != null) // ha az idk tomb nem üres
                    {
                        RaceCentralClient.TourApi.GetMaps(PlayerProgression.ActiveTour.MapIds, BaseLevelCallback);
                    }
                    else
                    {
                        if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
                        {
                            SetTutorialTour("A");
                        }
                        else if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
                        {
                            SetTutorialTour("B");
                        }
                        else if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
                        {
                            SetTutorialTour("C");
                        }
                        else
                        {
                            RaceCentralClient.TourApi.GetRandom(Enums.TOUR_TRACK_COUNT, BaseLevelCallback);
                        }
                    }
                }
            }

            // Every path here flags the tutorial step as loaded and counts one phase. Only a
            // missing forced tutorial completion copies the tutorial map and ghost into the
            // selected boss.
            if (TutorialManager.instance != null)
            {
                if (TutorialManager.ForcedTutorialDone == 0)
                {
                    var tutorialTrackData = RaceCentral.System.DataUtils.LoadTutorialTrackData();
                    BossManager.Instance.SelectedBoss.BossMap = tutorialTrackData.TutorialMap;
                    BossManager.Instance.SelectedBoss.BossGhost = tutorialTrackData.Ghost;
                    tutorialLoaded = true;
                    LoadingPhases++;
                }
                else
                {
                    tutorialLoaded = true;
                    LoadingPhases++;
                }
            }
            else
            {
                tutorialLoaded = true;
                LoadingPhases++;
            }

            // The reset flag is cleared here, so the next visit takes the short path again.
            GameManager.IsReset = false;

            Bellaria.GameServices.BellariaGameService.Instance.ConnectToService();
        }
        else
        {
            MenuSoundManager.instance.LoadMenuMusic();
        }

        RaceCentralClient.MailboxApi.GetMessages(NewsCallback);
        isInitialized = true;
    }

    /// <summary>
    /// Each callback follows the same pattern: set its flag, pass the response to any subscribers,
    /// then count a phase. The null check avoids invoking an event with no subscribers.
    /// </summary>
    private void BaseLevelCallback(Result<System.Collections.Generic.List<TourMapPreview>> response)
    {
        mapsLoaded = true;

        if (OnLevelLoadFinished != null)
        {
            OnLevelLoadFinished(response);
        }

        LoadingPhases++;
    }

    private void CupCallback(Result<CupPreview> response)
    {
        cupLoaded = true;

        if (OnCupLoadFinished != null)
        {
            OnCupLoadFinished(response);
        }

        LoadingPhases++;
    }

    private void EventCallback(Result<EventPreview> response)
    {
        eventLoaded = true;

        if (OnEventLoadFinished != null)
        {
            OnEventLoadFinished(response);
        }

        LoadingPhases++;
    }

    private void TutorialCallback(Result<CustomQuery<MapData, GhostCarData>> response)
    {
        tutorialLoaded = true;

        if (OnTutorialLoadFinished != null)
        {
            OnTutorialLoadFinished(response);
        }

        LoadingPhases++;
    }

    private void NewsCallback(Result<Mailbox> response)
    {
        newsLoaded = true;

        if (OnNewsLoadFinished != null)
        {
            OnNewsLoadFinished(response);
        }
        LoadingPhases++;
    }

    private void FailedLoginEvent(string message)
    {
        StartMenu.IsProgressBarVisible(false);
        // Restart is the popup's callback.
        RaceCentral.UI.PopupManager.ShowNotification(string.Empty, message, RaceCentral.UI.PopupType.Error, Restart, Enums.Size.Medium);
    }

    private void Restart()
    {
        if (RaceCentralClient.Instance != null)
        {
            RaceCentralClient.Instance.SoftReset();
        }
    }

    private void LoginEventHandler(MobileAppUser user)
    {
        StartMenu.UpdateText(Bellaria.Localization.BellariaLanguageManager.GetText("Common.Downloading"));
        // This counts as one of the maxPhases steps, alongside maps, tutorial and news.
        LoadingPhases++;
    }

    private void RegisteredEventHandler(bool value)
    {
        StartMenu.UpdateText(Bellaria.Localization.BellariaLanguageManager.GetText("Common.LoggingIn"));
    }

    private void SetTutorialTour(string paramTour)
    {
        // Clears the active tour and the online track data before loading the encrypted tour, then
        // saves career data so the choice persists. The maps step is counted here because no
        // server request follows.
        PlayerProgression.ActiveTour = null;
        OnlineTrackHandler.instance.ClearOnlineTracksData();
        PlayerProgression.ActiveTour = RaceCentral.System.DataUtils.LoadCryptTourData(paramTour);
        mapsLoaded = true;
        LoadingPhases++;
        RaceCentral.System.DataUtils.SaveCareerData();
    }
}
