/*
 * Drives the menu scene's screen flow for a racing game. It shows exactly the menus of one type
 * from the Menus array and records the previous and current window in GameManager before most
 * switches. It picks the start screen from the game mode and window state left behind when
 * returning from a race or the track editor. It also turns a chosen track's comma-separated block,
 * rotation and type strings into GameManager's track arrays before loading the game scene. Three
 * display toggles are kept in static fields and mirrored to PlayerPrefs.
 */
using UnityEngine;
using System;
using Debug = UnityEngine.Debug;
using System.Linq;
using UnityEngine.UI;
using Bellaria.Localization;
using Bellaria.Azure;
using static RaceCentralClient;
using RaceCentral.System;
using static RaceCentral.Enums;
using Bellaria.AnalyticsSystem;
using Bellaria.AdsSystem;
using Bellaria;
using RaceCentral.UI;
using RaceCentral.Azure.Models;

public class UIManager : BaseUIManager
{
    /// <summary>
    /// The setter updates the static field and writes "TRUE" or "FALSE" to PlayerPrefs, so the
    /// choice is read back by Start in a later session.
    /// </summary>
    public static bool DashboardEnabled
    {
        get { return _dashboardEnabled; }
        set
        {
            _dashboardEnabled = value;
            if (value) PlayerPrefs.SetString(DASHBOARD_ENABLED, "TRUE");

            else PlayerPrefs.SetString(DASHBOARD_ENABLED, "FALSE");

        }
    }
    public static bool ArrowsEnabled
    {
        get { return _arrowsEnabled; }
        set
        {
            _arrowsEnabled = value;
            if (value) PlayerPrefs.SetString(ARROWS_ENABLED, "TRUE");

            else PlayerPrefs.SetString(ARROWS_ENABLED, "FALSE");

        }
    }
    public static bool EventGhostsEnabled
    {
        get { return _eventGhostsEnabled; }
        set
        {
            _eventGhostsEnabled = value;
            if (value) PlayerPrefs.SetString(EVENT_GHOSTS_ENABLED, "TRUE");
            else PlayerPrefs.SetString(EVENT_GHOSTS_ENABLED, "FALSE");
        }
    }

    /// <summary>
    /// PlayerPrefs keys for the three toggles; Start and the setters must use the same key for a
    /// value to survive a restart.
    /// </summary>
    public const string DASHBOARD_ENABLED = "DASHBOARD_ENABLED";
    public const string ARROWS_ENABLED = "ARROWS_ENABLED";
    public const string EVENT_GHOSTS_ENABLED = "EVENT_GHOSTS_ENABLED";

    static bool _dashboardEnabled;
    static bool _arrowsEnabled;
    static bool _eventGhostsEnabled;

    /// <summary>
    /// Looks up the scene's UIManager on first access and caches it. If none exists, it returns
    /// null and searches again on the next access.
    /// </summary>
    public static UIManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UIManager>();
            }
            return _instance;
        }
    }

    static UIManager _instance;

    public GameObject OnlinePreview;
    public GameObject StartLoadingIcon;

    /// <summary>
    /// Menus that ShowMenu switches between. Each menu type that callers ask for must be present,
    /// because several callers use GetMenu's result without a null check.
    /// </summary>
    public BaseMenu[] Menus;

    public float TrackDistance = 100f;

    /// <summary>
    /// Activates every menu whose type matches T and deactivates all the others. If no menu
    /// matches, all menus end up hidden.
    /// </summary>
    void ShowMenu<T>()
    {
        foreach (var menu in Menus)
        {
            if (menu is T)
            {
                menu.gameObject.SetActive(true);
            }
            else
            {
                menu.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the first menu assignable to T, or null if none matches.
    /// </summary>
    public T GetMenu<T>() where T : class
    {
        foreach (var menu in Menus)
        {
            if (menu is T)
            {
                return menu as T;
            }
        }
        return null;
    }

    /// <summary>
    /// The track-slot events are static, so each subscription here needs the matching removal in
    /// OnDisable. Otherwise a disabled manager would still react to button clicks.
    /// </summary>
    void OnEnable()
    {
        MyTrackSlot.OnBuildButtonClicked += ToggleTrackEditor;
        PublicTrackSlot.OnPlayButtonClicked += StartMyTrack;
    }

    void OnDisable()
    {
        MyTrackSlot.OnBuildButtonClicked -= ToggleTrackEditor;
        PublicTrackSlot.OnPlayButtonClicked -= StartMyTrack;
    }

    /// <summary>
    /// base.Start runs first. The toggles are then loaded and a screen is picked. A missing key
    /// defaults to "TRUE", and any stored value other than exactly "TRUE" reads as false.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (PlayerPrefs.GetString(DASHBOARD_ENABLED, "TRUE").Equals("TRUE"))
        {
            _dashboardEnabled = true;
        }
        else
        {
            _dashboardEnabled = false;
        }

        if (PlayerPrefs.GetString(ARROWS_ENABLED, "TRUE").Equals("TRUE"))
        {
            _arrowsEnabled = true;
        }
        else
        {
            _arrowsEnabled = false;
        }

        if (PlayerPrefs.GetString(EVENT_GHOSTS_ENABLED, "TRUE").Equals("TRUE"))
        {
            _eventGhostsEnabled = true;
        }
        else
        {
            _eventGhostsEnabled = false;
        }

        Initialize();
    }

    /// <summary>
    /// Called when the game first runs or starts a new session.
    /// Based on certain conditions, opens or closes the relevant menu.
    /// </summary>
    public void Initialize()
    {
        // The start menu is shown without TransitionManager.OpenScene. The other branches that
        // pick a screen call OpenScene themselves. If no branch applies, no menu is toggled here.
        if (GameManager.CurrentWindow == Window.StartMenu)
        {
            ToggleWindow<StartMenu>();
        }
        else
        {
            // A pending redirect takes priority over the return-from-race logic. Only Shop has a
            // handler; other targets are cleared without switching menus.
            if (GameManager.MenuRedirectTarget != MenuOverrideRedirects.None)
            {
                switch (GameManager.MenuRedirectTarget)
                {
                    case MenuOverrideRedirects.Shop:
                        ToggleMainMenu(MenuTabTypes.Shop);
                        break;
                    default:
                        break;
                }

                // Reset target
                GameManager.MenuRedirectTarget = MenuOverrideRedirects.None;
                // Clearing the target before this call makes the redirect apply only once.
                TransitionManager.instance.OpenScene();
            }

            else if (GameManager.PreviousWindow == Window.InGame)
            {
                // After a race, the mode that was played decides the screen. Tour returns to the
                // career menu, unless the forced tutorial is at its Tour stage with step 0. In
                // that case the main menu opens, and ToggleMainMenu advances the tutorial.
                if (GameManager.CurrentGameMode == GameModes.Tour)
                {
                    if (TutorialManager.instance != null)
                    {
                        if (TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour && TutorialManager.ForcedStep == 0)
                        {
                            ToggleMainMenu();
                        }

                        else
                            ToggleCareerMenu(GameModes.Tour);
                    }

                    else
                        ToggleCareerMenu(GameModes.Tour);
                }

                else if (GameManager.CurrentGameMode == GameModes.Cup)
                {
                    // With no selected cup, the Tour career menu is shown. Otherwise the cup
                    // career menu opens only if the player takes part in the cup.
                    if (CupManager.SelectedCup != null)
                    {
                        if (CupManager.instance.IsParticipatedInCup())
                            ToggleCareerMenu(GameModes.Cup);
                        else
                            ToggleMainMenu();
                    }

                    else
                        ToggleCareerMenu(GameModes.Tour);
                }

                else if (GameManager.CurrentGameMode == GameModes.Event)
                {
                    if (EventManager.ActiveEvent != null)
                    {
                        if (EventManager.IsParticipatedInEvent)
                            ToggleCareerMenu(GameModes.Event);
                        else
                            ToggleMainMenu();
                    }

                    else
                        ToggleCareerMenu(GameModes.Tour);
                }

                else if (GameManager.CurrentGameMode == GameModes.MyTracks)
                {
                    ToggleMainMenu();
                }

                else if (GameManager.CurrentGameMode == GameModes.TrackSend)
                {
                    // Returning from a test drive of a built track resets the editor data and
                    // opens the Tracks tab.
                    GameManager.SendTrackValues = new EditorMapData();
                    ToggleMainMenu(MenuTabTypes.Tracks);
                }

                else if (GameManager.CurrentGameMode == GameModes.Boss)
                {
                    ToggleCareerMenu(GameModes.Tour);
                }

                else
                {
                    ToggleMainMenu();
                }

                // Every return from a race resets the selected car to the last used car before the
                // scene opens.
                GameManager.selectedCar.Code = PlayerProgression.LastUsedCar;
                TransitionManager.instance.OpenScene();
            }

            else if (GameManager.CurrentGameMode == GameModes.TrackSend)
            {
                // Coming from the track editor: the garage is opened only if the current window is
                // already the garage; otherwise the editor data is reset and the Tracks tab is
                // shown.
                if (GameManager.CurrentWindow != Window.GarageMenu)
                {
                    GameManager.SendTrackValues = new EditorMapData();
                    ToggleMainMenu(MenuTabTypes.Tracks);
                }

                else if (GameManager.CurrentWindow == Window.GarageMenu)
                {
                    ToggleGaragePanel();
                }


                TransitionManager.instance.OpenScene();
            }
        }
    }

    void Update()
    {
        // Escape also reports the Android back button. A press can close the tutorial and then
        // still run the dialog or window action below. Open dialogs take precedence over window
        // navigation.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (TutorialManager.instance != null && TutorialManager.TutorialOpen)
            {
                TutorialManager.instance.CloseTutorial();
                // The tutorial's progress is saved right after it is closed by the back key.
                TutorialManager.instance.EmergencySave();
            }

            if (UIDialogManager.instance.DialoguesOpen)
            {
                UIDialogManager.instance.CloseAllDialogs();
            }

            else if (GameManager.CurrentWindow == Window.MainMenu)
            {
                PopupManager.ShowConfirmation(string.Empty, "Are you sure want quit?", PopupType.Question, () => quitGame());
            }

            else if (GameManager.CurrentWindow == Window.GarageMenu)
            {
                GetMenu<GarageMenu>().OnBackButtonPressed();
            }

            else if (GameManager.CurrentWindow == Window.StartMenu)
            {
                PopupManager.ShowConfirmation(string.Empty, "Are you sure want quit?", PopupType.Question, () => quitGame());
            }

            else if (GameManager.CurrentWindow == Window.CarInfo)
            {
                ToggleMainMenu();
            }

            else if (GameManager.CurrentWindow == Window.CareerMenu)
            {
                // From the career menu, going back depends on the game mode; see
                // TogglePreviousMenu.
                TogglePreviousMenu();
            }

            else if (GameManager.CurrentWindow == Window.MyTracks)
            {
                ToggleMainMenu();
            }
        }
    }

    /// <summary>
    /// Runs when the player leaves the start screen. It first disables the tap-to-continue button
    /// and hides its text, so a second tap cannot start the flow again.
    /// </summary>
    public void ToggleGameStartingState()
    {
        var tGo = GameObject.Find("TapToContinue Button");

        if (tGo != null)
        {
            tGo.GetComponent<Button>().interactable = false;
        }

        GetMenu<StartMenu>().TextTapToContinue.gameObject.SetActive(false);

        if (TutorialManager.instance != null)
        {
            // When ForcedTutorialStarted is 0, quests are initialized with true and no menu is
            // opened here. The tutorial flow is left to handle what comes next.
            if (TutorialManager.ForcedTutorialStarted == 0)
            {
                TutorialManager.instance.SetTutorialProgress();
                QuestManager.instance.Initialize(true);
            }

            else
            {
                // At the GameStart stage the forced tutorial is reset to NotStarted with its
                // counter at 0, and again no menu is opened. Every other case ends on the main
                // menu.
                if (TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.GameStart)
                {
                    TutorialManager.CurrentForcedStage = TutorialManager.ForcedTutorialStages.NotStarted;
                    TutorialManager.ForcedTutorialStarted = 0;
                    TutorialManager.instance.SetTutorialProgress();
                    QuestManager.instance.Initialize(false);
                }

                else
                {
                    TutorialManager.instance.SetTutorialProgress();
                    QuestManager.instance.Initialize(false);
                    ToggleMainMenu();
                }
            }
        }

        else
        {
            QuestManager.instance.Initialize(false);
            ToggleMainMenu();
        }
    }

    /// <summary>
    /// Loads a player-made track and opens the garage with MyTracks mode set. The price argument is
    /// not read here.
    /// </summary>
    public void StartMyTrack(MapData mapData, int price)
    {
        GameManager.CurrentTrackId = mapData.Id;
        float tTargetTime = 0;
        tTargetTime = mapData.TargetTime;
        GameManager.LapsInRace = mapData.Laps;

        // Each string is split into entries that are parsed one per array slot, so "3,0,12" fills
        // slots 0 to 2 with 3, 0 and 12. The GameManager arrays set the count. int.Parse throws on
        // a non-numeric entry, and a list shorter than the array throws IndexOutOfRangeException.
        string[] blockType = Bellaria.Utilities.GetListFromCommaSeparated(mapData.BlockCharacters);
        string[] blockRotates = Bellaria.Utilities.GetListFromCommaSeparated(mapData.RotationCharacters);
        string[] blockTypes = Bellaria.Utilities.GetListFromCommaSeparated(mapData.TypeCharacters);

        for (int i = 0; i < GameManager.Track.Length; i++)
        {
            GameManager.Track[i] = int.Parse(blockType[i]);
        }

        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_rotates[i] = int.Parse(blockRotates[i]);
        }

        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_Block_Type[i] = int.Parse(blockTypes[i]);
        }

        GameManager.CurrentGameMode = GameModes.MyTracks;

        UIDialogManager.instance.ClosePlayerCard();

        ToggleGaragePanel();
    }

    public void StartEventClicked()
    {
        EventManager.Instance.StartCheckEvent();
    }

    /// <summary>
    /// Sets up AI cars and saves player data before branching, so both happen even when a retry
    /// dialog opens and the race does not start at once. In Event mode the current car selection is
    /// kept.
    /// </summary>
    public void StartGame()
    {
        if (GameManager.CurrentGameMode != GameModes.Event)
        {
            GameManager.selectedCar.Code = PlayerProgression.LastUsedCar;
        }

        GameManager.CheckMultiplierData(PlayerProgression.GetLastBeatedBoss, PlayerProgression.LeagueMultiplier);

        GameObject.Find("GameManager").GetComponent<AiCars>().setUpAiCars();
        DataUtils.SavePlayerData();


        if (GameManager.CurrentGameMode == GameModes.Tour)
        {
            // The loop does not stop at the first match, so the last matching index wins. If no
            // online track has CurrentTrackId, the index stays 0 and the first track is used.
            int onlineTrack = 0;
            for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
            {
                if (GameManager.CurrentTrackId.Equals(OnlineTrackHandler.OnlineTracks[i].MapData.Id))
                {
                    onlineTrack = i;
                }
            }
            // A track with a tier or a completion counts as played, so starting it again goes
            // through the retry dialog. Both callbacks start the same track, one with the retry
            // fee and one without. The flag tells the dialog whether the player holds at least
            // that many tickets.
            if (OnlineTrackHandler.OnlineTracks[onlineTrack].PlayerTier != null || OnlineTrackHandler.OnlineTracks[onlineTrack].IsCompleted)
            {
                if (PlayerProgression.Tickets >= Config.TourRetryFee)
                {
                    UIDialogManager.instance.ToggleRetry(
                         () => StartTimeAttack(onlineTrack, Config.TourRetryFee),
                         () => StartTimeAttack(onlineTrack),
                         true,
                         Config.TourRetryFee);
                }
                else
                {
                    UIDialogManager.instance.ToggleRetry(
                         () => StartTimeAttack(onlineTrack, Config.TourRetryFee),
                         () => StartTimeAttack(onlineTrack),
                         false,
                         Config.TourRetryFee);
                }

            }
            else
            {
                StartTimeAttack(onlineTrack);
            }
        }

        else if (GameManager.CurrentGameMode == GameModes.Cup)
        {
            // A cup that has ended is passed to CheckCupEnd instead of starting a race. Otherwise
            // an already completed cup track goes through the same retry dialog as Tour.
            if (!CupManager.instance.IsCupEnd)
            {
                if (CupManager.instance.IsCupTrackCompleted(GameManager.CurrentTrackId))
                {
                    if (PlayerProgression.Tickets >= Config.CupRetryFee)
                    {
                        UIDialogManager.instance.ToggleRetry(
                            () => StartCup(Config.CupRetryFee),
                            () => StartCup(),
                            true,
                            Config.CupRetryFee);
                    }
                    else
                    {
                        UIDialogManager.instance.ToggleRetry(
                            () => StartCup(Config.CupRetryFee),
                            () => StartCup(),
                            false,
                            Config.CupRetryFee);
                    }
                }
                else
                {
                    StartCup();
                }
            }
            else
            {
                CupManager.instance.CheckCupEnd();
            }
        }

        else if (GameManager.CurrentGameMode == GameModes.MyTracks)
        {
            // PreviousWindow is set before CurrentWindow changes, so after the race Initialize
            // sees InGame as the previous window.
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.InGame;

            GameManager.NextScene = Scene.GameScene;

            TransitionManager.instance.CloseScene();
            PopupManager.instance.CloseAllPopups();
        }
        else if (GameManager.CurrentGameMode == GameModes.Event)
        {
            if (!EventManager.Instance.IsEventEnd)
            {
                EventManager.Instance.StartCheckEvent();
            }
            else
            {
                EventManager.Instance.CheckEventEnd();
            }
        }

        else if (GameManager.CurrentGameMode == GameModes.TrackSend)
        {
            print("Tracksend!");
            // The lap count comes from the editor data, not from the lap setting used for other
            // modes.
            GameManager.LapsInRace = GameManager.SendTrackValues.GetTrackLaps;

            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.InGame;

            GameManager.NextScene = Scene.GameScene;

            TransitionManager.instance.CloseScene();
            PopupManager.instance.CloseAllPopups();

            MenuSoundManager.instance.PlayStartIgnitionSound();
        }

        else if (GameManager.CurrentGameMode == GameModes.Boss)
        {
            print("Boss!");

            MenuSoundManager.instance.PlayStartIgnitionSound();
            BossManager.Instance.StartBoss();
        }
    }
    /// <summary>
    /// Starts the selected cup race. A positive cost is deducted before the scene closes, by
    /// passing its negative as the second value of the stats transaction. With the default 0
    /// nothing is charged.
    /// </summary>
    public void StartCup(int paramCostTickets = 0)
    {
        GameManager.CurrentGameMode = GameModes.Cup;
        if (paramCostTickets > 0)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(0, -paramCostTickets, 0, 0), StatsChangeType.UsedCurrency, Item.CupStart);
        }

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.InGame;

        int i;
        // Finds the cup's track with CurrentTrackId, marks it as the current race and loads its
        // laps and block arrays. If no track matches, the arrays keep their earlier content, but
        // the game scene still loads.
        for (i = 0; i < CupManager.instance.GetCupMapCount(); i++)
        {
            if (CupManager.instance.GetCupID(i) == GameManager.CurrentTrackId)
            {
                CupManager.instance.setCurrentRace(i);
                GameManager.LapsInRace = CupManager.instance.GetTrackLapsWithId(GameManager.CurrentTrackId);

                string[] blockType = CupManager.instance.GetCupTrackBlocks(i).Split(new char[] { ',' });
                string[] blockRotates = CupManager.instance.GetCupTrackRotations(i).Split(new char[] { ',' });
                string[] blockTypes = CupManager.instance.GetCupTrackTypes(i).Split(new char[] { ',' });

                for (int j = 0; j < GameManager.Track.Length; j++)
                {
                    GameManager.Track[j] = int.Parse(blockType[j]);
                }

                for (int j = 0; j < GameManager.Track_rotates.Length; j++)
                {
                    GameManager.Track_rotates[j] = int.Parse(blockRotates[j]);
                }

                for (int j = 0; j < GameManager.Track_rotates.Length; j++)
                {
                    GameManager.Track_Block_Type[j] = int.Parse(blockTypes[j]);
                }
            }
        }

        GameManager.NextScene = Scene.GameScene;

        TransitionManager.instance.CloseScene();
    }

    /// <summary>
    /// Prepares and launches a Tour time attack on the given online track. A positive price records
    /// 3 wins through SetWins and deducts the price before the track data is loaded.
    /// </summary>
    void StartTimeAttack(int paramTrackIndex, int paramPrice = 0)
    {
        if (paramPrice > 0)
        {
            PlayerProgression.SetWins(3);
            PlayerProgression.UpdateStats(new StatsTransaction(0, -paramPrice, 0, 0), StatsChangeType.UsedCurrency, Item.Retry);
        }

        // Splitting on ',' turns "5,1,0" into "5", "1" and "0". Parsing follows the same rules as
        // in StartMyTrack.
        GameManager.LapsInRace = OnlineTrackHandler.instance.GetTrackLapsWithId(OnlineTrackHandler.OnlineTracks[paramTrackIndex].MapData.Id);
        string[] blockType = OnlineTrackHandler.OnlineTracks[paramTrackIndex].MapData.BlockCharacters.Split(new char[] { ',' });
        string[] blockRotates = OnlineTrackHandler.OnlineTracks[paramTrackIndex].MapData.RotationCharacters.Split(new char[] { ',' });
        string[] blockTypes = OnlineTrackHandler.OnlineTracks[paramTrackIndex].MapData.TypeCharacters.Split(new char[] { ',' });

        for (int j = 0; j < GameManager.Track.Length; j++)
        {
            GameManager.Track[j] = int.Parse(blockType[j]);
        }

        for (int j = 0; j < GameManager.Track_rotates.Length; j++)
        {
            GameManager.Track_rotates[j] = int.Parse(blockRotates[j]);
        }

        for (int j = 0; j < GameManager.Track_rotates.Length; j++)
        {
            GameManager.Track_Block_Type[j] = int.Parse(blockTypes[j]);
        }

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.InGame;

        GameManager.NextScene = Scene.GameScene;

        TransitionManager.instance.CloseScene();

        // First throws InvalidOperationException if the selected car code is not among the
        // purchased cars. At that point the scene transition has already been requested.
        var tCar = PlayerProgression.PurchasedCars.First(x => x.Code.Equals(GameManager.selectedCar.Code));
        tCar.ChosenCounter++;

        MenuSoundManager.instance.PlayStartIgnitionSound();
    }

    public void ToggleStartMenu()
    {
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.StartMenu;

        ToggleWindow<StartMenu>();
    }

    /// <summary>
    /// Claims pending in-app purchases each time the main menu opens. Settings and Clan leave the
    /// tab as it was, and Career is the default.
    /// </summary>
    public void ToggleMainMenu(MenuTabTypes tabType = MenuTabTypes.Career)
    {
        FindObjectOfType<Bellaria.IAP.Purchaser>().CheckAndClaimPending();

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.MainMenu;

        // The full navigation bar is set only when the top bar is hidden, so an already visible
        // bar is left in its current mode.
        if (!MenuNavigationUIManager.instance.TopBar.activeSelf)
        {
            MenuNavigationUIManager.instance.SetNavigationMode(MenuNavigationModes.Full);
        }

        if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour)
        {
            // During the forced Tour tutorial, reaching the main menu sets step 0 and advances the
            // tutorial. ToggleCareerMenu does the same with step 1.
            TutorialManager.instance.ResetStep(step: 0);
            TutorialManager.instance.ProgressForcedTutorial();
        }

        ToggleWindow<MainMenu>();

        switch (tabType)
        {
            case MenuTabTypes.Settings:
                break;
            case MenuTabTypes.Clan:
                break;
            case MenuTabTypes.Career:
                GetMenu<MainMenu>().ToggleCareerTab();
                break;
            case MenuTabTypes.Tracks:
                GetMenu<MainMenu>().ToggleTracksTab();
                break;
            case MenuTabTypes.Shop:
                GetMenu<MainMenu>().ToggleShopTab();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// The highscore list is reset before the menu opens. CareerMenu.Initialize runs after the
    /// window is active, so the menu is visible when it sets itself up for the given mode.
    /// </summary>
    public void ToggleCareerMenu(GameModes mode = GameModes.Tour)
    {
        GameManager.instance.ResetHighscoreList();

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.CareerMenu;

        ToggleWindow<CareerMenu>();

        GetMenu<CareerMenu>().Initialize(mode);

        if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour)
        {
            TutorialManager.instance.ResetStep(step: 1);
            TutorialManager.instance.ProgressForcedTutorial();
        }
    }

    public void ToggleSettings()
    {
        // The username buttons are set up only when an Azure user id exists. The username is
        // refreshed in every case.
        if (!string.IsNullOrEmpty(MobileApp.AzureUserId))
            SetUserNameButtons(true);
        SetMenuUserName();
    }

    /// <summary>
    /// Records the window change only; no menu is activated.
    /// </summary>
    public void ToggleSocialMenu()
    {
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.SocialMenu;
    }

    public void ToggleChallengeMenu()
    {
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.ChallengeMenu;
        ToggleWindow<ChallengeMenu>();
    }

    public void SetMenuUserName()
    {
    }

    public void SetUserNameButtons(bool paramIsLogIn)
    {
    }

    public void ToggleGaragePanel()
    {
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.GarageMenu;

        ToggleWindow<GarageMenu>();
        // Upgrade texts are refreshed with a new Player object before the garage UI is set up.
        TuningManager.instance.UpdateUpgradeTextValues(new Player());
        GetMenu<GarageMenu>().SetGarageUI(true);
    }

    /// <summary>
    /// Adds i to the lap count and clamps the result to 1 to 5. For example, 4 + 3 gives 7 and
    /// becomes 5, and 2 - 5 gives -3 and becomes 1.
    /// </summary>
    public void ChangeLapCount(int i)
    {
        GameManager.LapsInRace = GameManager.LapsInRace + i;
        if (GameManager.LapsInRace >= 5)
        {
            GameManager.LapsInRace = 5;
        }
        else if (GameManager.LapsInRace <= 1)
        {
            GameManager.LapsInRace = 1;
        }
    }

    /// <summary>
    /// An empty or published slot asks for confirmation before the editor opens. Without a prize
    /// the popup is an overwrite warning; with a prize it is an information popup about income. Any
    /// other slot type opens the editor at once.
    /// </summary>
    public void ToggleTrackEditor(MyTrackSlot trackSlot, bool prizeAvailable)
    {
        if (trackSlot.CurrentSlotType == MyTrackSlot.SlotType.Empty || trackSlot.CurrentSlotType == PublicTrackSlot.SlotType.Published)
        {
            if (!prizeAvailable)
            {
                PopupManager.ShowConfirmation(string.Empty, BellariaLanguageManager.GetText("PopUp.TrackEditor.Overwrite"), PopupType.Warning,
                    () => StartTrackEditor(trackSlot));
            }
            else
            {
                var tDesc = BellariaLanguageManager.GetText("PopUp.TrackEditor.Income");
                PopupManager.ShowConfirmation(string.Empty, tDesc,
                    PopupType.Information,
                    () => StartTrackEditor(trackSlot));
            }
        }
        else
        {
            StartTrackEditor(trackSlot);
        }
    }

    /// <summary>
    /// Sends an analytics event and switches to TrackSend mode with the default test track id. It
    /// copies the slot's map data into SendTrackValues and then closes the scene, so the track
    /// editor scene loads next.
    /// </summary>
    private void StartTrackEditor(MyTrackSlot trackSlot)
    {
        CustomAnalyticEvents.SendCustomData("TrackBuilderEvent", "track", "start");

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.TrackEditor;
        GameManager.CurrentTrackId = RaceCentral.Enums.DEFAULT_TEST_TRACK_NUM;

        GameManager.SendTrackValues.SetMapData(trackSlot.CurrentSlot, trackSlot.CurrentMapData, trackSlot.CurrentMyTrack);

        GameManager.CurrentGameMode = GameModes.TrackSend;
        GameManager.NextScene = Scene.TrackEditorScene;

        TransitionManager.instance.CloseScene();
    }

    public void ToggleMyTracks(string userId = null)
    {
        ToggleWindow<MainMenu>();
        GetMenu<MainMenu>().ToggleTracksTab();
    }

    /// <summary>
    /// public track choose
    /// </summary>
    /// <param name="track"></param>
    public void SelectTrack(string track)
    {
        GameManager.CurrentTrackId = track;
    }

    public void ToggleWindow<T>()
    {
        ShowMenu<T>();
    }

    /// <summary>
    /// Back navigation depends on the game mode and on whether the garage is open. From the garage
    /// it usually returns to that mode's career menu, and otherwise to the main menu. Ended cups
    /// and events go to their end checks instead.
    /// </summary>
    public void TogglePreviousMenu()
    {
        switch (GameManager.CurrentGameMode)
        {
            case GameModes.MyTracks:
                // In MyTracks mode only the garage has a back target; from any other window
                // nothing happens.
                if (GameManager.CurrentWindow == Window.GarageMenu)
                {
                    ToggleMainMenu(MenuTabTypes.Tracks);
                }

                break;

            case GameModes.Cup:
                if (!CupManager.instance.IsCupEnd)
                {
                    if (GameManager.CurrentWindow == Window.GarageMenu)
                    {
                        ToggleCareerMenu(GameModes.Cup);
                    }

                    else
                        ToggleMainMenu();
                }
                else
                {
                    CupManager.instance.CheckCupEnd();
                }
                break;

            case GameModes.Tour:
                if (GameManager.CurrentWindow == Window.GarageMenu)
                {
                    ToggleCareerMenu(GameModes.Tour);
                }
                else
                    ToggleMainMenu();
                break;

            case GameModes.TrackSend:
                // Reloads the track editor scene with the mode kept at TrackSend.
                GameManager.CurrentGameMode = GameModes.TrackSend;
                GameManager.NextScene = Scene.TrackEditorScene;

                TransitionManager.instance.CloseScene();
                break;

            case GameModes.Event:
                if (!EventManager.Instance.IsEventEnd)
                {
                    if (GameManager.CurrentWindow == Window.GarageMenu)
                    {
                        ToggleCareerMenu(GameModes.Event);
                    }
                    else
                    {
                        // Leaving an event outside the garage opens the main menu and selects the
                        // last used car again.
                        ToggleMainMenu();
                        CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetLastUsedCar());
                    }
                }
                else
                {
                    EventManager.Instance.CheckEventEnd();
                }
                break;

            case GameModes.Boss:
                if (GameManager.CurrentWindow == Window.GarageMenu)
                {
                    ToggleCareerMenu(GameModes.Tour);
                }
                else
                    ToggleMainMenu();
                break;

            case GameModes.MainMenus:
                if (GameManager.CurrentWindow == Window.GarageMenu)
                {
                    // With no argument the career menu opens in Tour mode.
                    ToggleCareerMenu();
                }
                break;

            default:
                break;
        }
    }

    public void quitGame()
    {
        Application.Quit();
    }

    public void SetDebugMode(bool paramValue)
    {
        GameManager.debugMode = paramValue;
    }

    public void setTrackNum(int paramTrack)
    {
        // Track ids are strings, so the number is stored as its decimal text; 7 becomes "7".
        GameManager.CurrentTrackId = paramTrack.ToString();
    }

    /// <summary>
    /// Forwards to PopupManager with the header first; a null header is passed through as is.
    /// </summary>
    public void Confirm(RaceCentral.Enums.Popup type, Action in_confirmationFunction, string text, string headerText = null)
    {
        PopupManager.ShowCustomPopup(headerText, text, type, in_confirmationFunction);
    }

    public void SetEvent()
    {

    }

    public void ToggleStartLoadingIcon(bool paramValue)
    {
        StartLoadingIcon.SetActive(paramValue);
    }

    public void ToggleSidePanel()
    {

    }

    public void ShowAd()
    {
        FindObjectOfType<AdsSystem>().ShowRewardedAd("menu");
    }

    /// <summary>
    /// true requests the rewarded ad for the coins placement, false the one for tickets.
    /// </summary>
    public void ShowAdByPlacement(bool coins)
    {
        if (coins)
        {
            FindObjectOfType<AdsSystem>().ShowRewardedAdByPlacement(AdsSystem.AdPlacement.MenuCoins);
        }
        else
        {
            FindObjectOfType<AdsSystem>().ShowRewardedAdByPlacement(AdsSystem.AdPlacement.MenuTickets);
        }
    }
}
