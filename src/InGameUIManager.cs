/*
 * Runs the in-race screen of the main scene: it turns cameras on and off, shows the start, pause
 * and race-over dialogs, and handles the retry, next-race and back-to-menu buttons. Start calls
 * SetUp, which marks the window as InGame and opens the start panel. StartRace or SwitchCameras
 * then hands control to the countdown or the boss flow. Window and pause state live in static
 * GameManager fields that every method reads and writes, so the order of calls decides which
 * dialog is live. Leaving the race always goes through TransitionManager, or through
 * GameManager.LoadScene for a finished cup, after NextScene is set.
 */
using System;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using static RaceCentral.Enums;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An manager class for main scene GUI
/// </summary>
public class InGameUIManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for the lazy singleton below; it is filled by a scene search on the first
    /// access that finds it null.
    /// </summary>
    private static InGameUIManager _instance; 
    /// <summary>
    /// Enabled when the race-over dialog is toggled, whether it opens or closes.
    /// </summary>
    public Image Mask;

    public Camera TrackingCamera;
    public Camera PlayCamera;
    public Camera GUICamera;

    //Menu Windows
    public GameObject[] Menus;

    public GameObject RaceStartDialog;
    public GameObject RaceOverDialog;

    public RaceCentral.UI.InGameHUD InGameHUD;
    public RaceCentral.UI.HighscoreDialog HighscoreDialog;


    public GameObject TutorialPanel;
    public InGameAnimationHandler AnimationHandler;

    public GameObject PauseButton;

    public GameObject TapToStartButton;

    public Button RetryButton;
    public Button NextButton;

    private Camera mainCamera;
    private bool FoundScores;

    public delegate void RetryButtonEventHandler(int value);
    /// <summary>
    /// Static, so its subscribers outlive any single instance; OnEnable and OnDisable decide
    /// whether it charges a fee (CostRetryButton) or retries free (RetryRace).
    /// </summary>
    public static event RetryButtonEventHandler OnRetryButtonClicked;

    private AiCars aicars;

#region Singleton

    /// <summary>
    /// Unity's overloaded null check also catches a destroyed object, so a destroyed manager
    /// triggers a new search; if the scene has no manager, every access searches again and returns
    /// null.
    /// </summary>
    public static InGameUIManager instance
    {
        get
        {
            if (_instance == null)
            { 
                _instance = FindObjectOfType<InGameUIManager>();
            }
            return _instance;
        }
    }

   
#endregion

    /// <summary>
    /// The mode is read again here, so it must be the same as it was in OnEnable, or the handler
    /// that gets removed is not the one that was added.
    /// </summary>
    void OnDisable () {
        if (GameManager.CurrentGameMode != GameModes.TrackSend && GameManager.CurrentGameMode != GameModes.MyTracks) {
            OnRetryButtonClicked -= CostRetryButton;
        } else {
            OnRetryButtonClicked -= RetryRace;
        }
    }

    /// <summary>
    /// TrackSend and MyTracks retry free through RetryRace; every other mode goes through
    /// CostRetryButton, which may ask the player for a fee.
    /// </summary>
    void OnEnable () {
        if (GameManager.CurrentGameMode != GameModes.TrackSend && GameManager.CurrentGameMode != GameModes.MyTracks) {
            OnRetryButtonClicked += CostRetryButton;
        } else {
            OnRetryButtonClicked += RetryRace;
        }
    }
    
   
    void Start()
    {
        SetUp();
    }

    /// <summary>
    /// Losing focus outside the forced tutorial start opens the pause window; TogglePauseWindow
    /// ignores the call if the game is already paused or the race is over.
    /// </summary>
    void OnApplicationFocus(bool value)
    {
        if (TutorialManager.CurrentForcedStage != TutorialManager.ForcedTutorialStages.GameStart) // NOT tutorial
        {
            Debug.Log("ApplicationFocus: " + value);
            if (!value)
            {
                TogglePauseWindow(true);
            }
        }
    }
    void OnApplicationPause(bool pauseStatus)
    {
        if (TutorialManager.CurrentForcedStage != TutorialManager.ForcedTutorialStages.GameStart) // NOT tutorial
        {
            Debug.Log("ApplicationPause: " + pauseStatus);
            if (!pauseStatus)
            {
                TogglePauseWindow(true);
            }
        }
    }
    void SetUp()
    {
        // Caches the coin total so the HUD can show it without reading progression again.
        UIValueCache.CachedCoins /* Cash */ = PlayerProgression.Coins;

        // Both branches make the play camera the only active one and open the start panel; only
        // the normal scene loads high scores, sets up the result dialog and opens the scene
        // transition.
        if (!GameManager.TestScene)
        {
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.InGame;
            InGameHUD.HideControls();

            PlayCamera.enabled = true;
            TrackingCamera.enabled = false;

            // Update UI texts
            InGameHUD.InitHud(GameManager.CurrentGameMode);
            HighscoreDialog.Init();

            if (GameManager.CurrentGameMode != GameModes.TrackSend) {
                // High scores are not fetched for TrackSend races.
                GameManagerBackendHandler.instance.GetHighScores();
                setScoreboardButtonInteractable(false);
            }
            if (TransitionManager.instance != null) {
                TransitionManager.instance.OpenScene();
            }
            ToggleRaceStartPanel(true);
        }
        else // Test Scene
        {
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.InGame;
            InGameHUD.HideControls();

            PlayCamera.enabled = true;
            TrackingCamera.enabled = false;

            ToggleRaceStartPanel(true);
            InGameHUD.InitHud(GameManager.CurrentGameMode);
        }
    }

    /// <summary>
    /// Matches each menu's GameObject name to the enum name, so Window.LapTimesPanel turns on the
    /// menu named "LapTimesPanel" and turns every other one off; a window with no menu of that name
    /// leaves all menus hidden.
    /// </summary>
    public void ToggleWindow(Window paramWindow)
    {
        for (int i = 0; i < Menus.Length; i++)
        {
            if (Menus[i].name.Equals(paramWindow.ToString())) Menus[i].SetActive(true);
            else Menus[i].SetActive(false);
        }
    }

    /// <summary>
    /// Flips both camera flags; from SetUp's state, play on and tracking off, one call gives play
    /// off and tracking on, and the tracking camera's GameObject is then deactivated.
    /// </summary>
    public void SwitchCameras()
    { 
        TapToStartButton.SetActive(false);
        ToggleRaceStartPanel(false);

        PlayCamera.enabled = !PlayCamera.enabled;

        TrackingCamera.enabled = !TrackingCamera.enabled;
        TrackingCamera.gameObject.SetActive(false);
        FindObjectOfType<BFSSkybox>().UpdateGrassColor();
    }

    public void StartRace()
    {
        // GetInt returns 0 for a missing key, so a player who has never finished the tour tutorial
        // also counts; the event is sent only when the track id maps to a tutorial level name.
        if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0 && GameManager.CurrentGameMode == GameModes.Tour)
        {
            string idName = Bellaria.Azure.MobileApp.Instance.IsATutorialLevel(GameManager.CurrentTrackId);
            if (idName != null) {
                Bellaria.AnalyticsSystem.CustomAnalyticEvents.SendTutorialTourTrack(idName, GameManager.CurrentTrackId, true);
            }
        }

        TapToStartButton.SetActive(false);

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.InGame;
        ToggleWindow(GameManager.CurrentWindow);

        // The test scene skips race setup and uses only what the scene already holds.
        if (!GameManager.TestScene)
        {
            GameManager.instance.SetUpRace();
        }
        // Boss races skip the countdown and turn the play camera on directly before the boss
        // manager takes over.
        if (GameManager.CurrentGameMode != GameModes.Boss) {
            RaceCountdown.instance.SetUpRaceStart();
        }
        else {
            PlayCamera.enabled = true;
            BossManager.Instance.ShowBossRace();
        } 
    }

    public void ToggleGamePause(bool paused)
    {

        if(paused)
        {
            GameSoundManager.instance.TogglePause(paused);

            GameManager.IsPaused = true;
        }
        else if(!paused)
        {
            GameSoundManager.instance.TogglePause(paused);

            GameManager.IsPaused = false;
        }
    }

    /// <summary>
    /// Acts only on a real change of state and never after the race is finished; for example,
    /// pausing twice runs the first call and ignores the second, and that keeps PreviousWindow from
    /// being overwritten with PausePanel.
    /// </summary>
    public void TogglePauseWindow(bool paramPause)
    {
        if(paramPause && !GameManager.IsPaused && !GameManager.IsRaceFinish)
        {
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.PausePanel;
            InGameHUD.TogglePause(paramPause);
            GameSoundManager.instance.TogglePause(paramPause);
            ShowPauseButton(false);

            GameManager.IsPaused = true;
        }
        else if (!paramPause && GameManager.IsPaused && !GameManager.IsRaceFinish)
        {
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Window.InGame;
            InGameHUD.TogglePause(paramPause);
            GameSoundManager.instance.TogglePause(paramPause);
            ShowPauseButton(true);

            GameManager.IsPaused = false;
        }
    }

    /// <summary>
    /// Maps the game mode to its result-panel type; a mode with no case shows no result panel, but
    /// the HUD controls are still hidden and the dialog is still toggled.
    /// </summary>
    public void ToggleRaceOverDialog(bool open, GameModes type)
    {
        InGameHUD.HideControls();
            InGameHUD.InGamePanel.SetActive(false);
            switch (type) {
        case GameModes.Tour:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.TimeAttackRewards);
            break;
        case GameModes.Cup:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.CupFinish);
            break;
        case GameModes.Event:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.EventFinish);
            break;
        case GameModes.TrackSend:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.TrackSend);
            break;
        case GameModes.MyTracks:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.MyTracks);
            break;
        case GameModes.Tutorial:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.TutorialRace);
            break;
        case GameModes.Boss:
            HighscoreDialog.ShowResultPanel(FinishedRaceType.Boss);
            break;
    }

        RaceOverDialog.SetActive(open);
        Mask.enabled = true;
    }

    public void ToggleTrackRateDialog(bool open)
    {

    }

    public void ToggleLapTimePanel()
    {

        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.LapTimesPanel;
        ToggleWindow(GameManager.CurrentWindow);
    }

    public void ToggleRaceStartPanel(bool open)
    {
        RaceStartDialog.SetActive(open);
    }

    public void ShowPauseButton(bool paramShow)
    {
        PauseButton.SetActive(paramShow);
    }

    /// <summary>
    /// The fee is applied as a negative value in the transaction's second field, so a price of 0
    /// leaves the balance unchanged. The race is then marked finished and unpaused before the scene
    /// closes, and the race high-score list is cleared.
    /// </summary>
    public void RetryRace(int paramPrice = 0)
    {
        int count = paramPrice;

        PlayerProgression.UpdateStats(new StatsTransaction(0, -count, 0, 0), StatsChangeType.UsedCurrency, Item.Default);

        Bellaria.AnalyticsSystem.CustomAnalyticEvents.SendCustomData("GameEvent", "inRace", "retry");

        GameManager.RaceState = RaceState.Finish;
        GameManager.IsPaused = false;
        TransitionManager.instance.CloseScene();
        GameManager.RaceHighScore.Clear();
    }

    /// <summary>
    /// Needs OnEnable to have subscribed a handler; invoking a C# event with no subscribers throws
    /// a NullReferenceException.
    /// </summary>
    public void RetryButtonClicked()
    {
        OnRetryButtonClicked(0);
    }


    /// <summary>
    /// For each paid mode, the dialog gets a callback that charges the fee and one that retries
    /// free, plus a flag that says whether the tickets cover the fee. With 3 tickets and a fee of
    /// 5, the flag is false. Modes without a case do nothing.
    /// </summary>
    public void CostRetryButton(int value)
    {
        switch (GameManager.CurrentGameMode)
        {
            case GameModes.Cup:
                // A cup the player has not taken part in offers no retry and goes straight back to
                // the menu.
                if (CupManager.SelectedCup.Participated)
                {
                    if (PlayerProgression.Tickets >= RaceCentralClient.Config.CupRetryFee)
                    {
                        UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.CupRetryFee);  }, () => { RetryRace(0); }, true, RaceCentralClient.Config.CupRetryFee);
                    }
                    else {
                        UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.CupRetryFee); }, () => { RetryRace(0); }, false, RaceCentralClient.Config.CupRetryFee);
                    }
                }
                else
                {
                    BackToMainMenu();
                }

                break;

            case GameModes.Tour:
                if (PlayerProgression.Tickets >= RaceCentralClient.Config.TourRetryFee)
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.TourRetryFee); }, () => { RetryRace(0); }, true, RaceCentralClient.Config.TourRetryFee);
                }
                else
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.TourRetryFee); }, () => { RetryRace(0); }, false, RaceCentralClient.Config.TourRetryFee);
                }
                break;

            case GameModes.Event:
                if (PlayerProgression.Tickets >= RaceCentralClient.Config.EventRetryFee)
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.EventRetryFee); }, () => { RetryRace(0); }, true, RaceCentralClient.Config.EventRetryFee);
                }
                else
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.EventRetryFee); }, () => { RetryRace(0); }, false, RaceCentralClient.Config.EventRetryFee);
                }
                break;

            case GameModes.MyTracks:
                if (PlayerProgression.Tickets >= RaceCentralClient.Config.TourRetryFee)
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.TourRetryFee); }, () => { RetryRace(0); }, true, RaceCentralClient.Config.TourRetryFee);
                }
                else
                {
                    UIDialogManager.instance.ToggleRetry(() => { RetryRace(RaceCentralClient.Config.TourRetryFee); }, () => { RetryRace(0); }, false, RaceCentralClient.Config.TourRetryFee);
                }
                break;
            // Boss races always retry free, with no dialog.
            case GameModes.Boss:
                RetryRace(0);
                break;
        }
    }


    public void UpdateCurrentPositionText(int paramPosition)
    {

    }

	public void SendScoresAgain()
	{
		// Finds the manager by its GameObject name "GameManager" rather than through
		// GameManager.instance, so a renamed object breaks this lookup.
		GameObject.Find("GameManager").GetComponent<GameManager>().SaveHighScore();
	}
		

    public void setScoreboardButtonInteractable(bool paramValue)
    {
        if (GameManager.CurrentGameMode == GameModes.Cup)
        {
            RetryButton.interactable = true;
        }
    }

    public void NextRaceButtonClick()
    {
		// Outside cups, the next track comes from the online track list; an index at or past
		// NumOfTracks means nothing is left, and the player returns to the menu.
		if (GameManager.CurrentGameMode != GameModes.Cup)
		{
			if (!OnlineTrackHandler.instance.IsAllTracksTier())
			{
				int index = OnlineTrackHandler.instance.GetTrackIndexWithID(OnlineTrackHandler.instance.SelectTrackWithNextTier());

				if (index < OnlineTrackHandler.NumOfTracks)
				{
					StartTimeAttackRace(index);
				}
				else
				{
					Debug.Log("Last track on list!");
					BackToMenuButton();
				}
			}
			else
			{
				BackToMenuButton();
			}
		}
		else if (GameManager.CurrentGameMode == GameModes.Cup)
		{

                // In a cup, the next track's index must be below the cup's map count, or the cup
                // counts as finished and the player returns to the menu.
                if (!CupManager.instance.IsCupCompleted()) {
					print("CurrentRace: " + CupManager.instance.GetCurrentRace());
                    int index = CupManager.instance.GetIndexWithMapId(CupManager.instance.SelectNextTracks());
                    if (CupManager.instance.GetCupMapCount() > index) {
                        StartCupRace(index);
                    } else {
                        Debug.Log("This is last race!");
                        BackToMenuButton();
                    }
                }
                else
                {
                    BackToMenuButton();
                }
		}

        else
        {
            Debug.Log("ERROR: Tähän modiin ei ole vielä nextrace toimintoa!");
        }
    }

    /// <summary>
    /// Both start methods only set the windows and point NextScene at the menu scene before closing
    /// this one.
    /// </summary>
    public void StartCupRace(int paramNextRace, bool paramIsDriven = false)
    {
        GameManager.PreviousWindow = Window.InGame;
        GameManager.CurrentWindow = Window.InGame;
        GameManager.NextScene = Scene.MenuScene;
        
        TransitionManager.instance.CloseScene();
    }

    public void StartTimeAttackRace(int paramNextRace, bool paramIsDriven = false)
    {
        GameManager.PreviousWindow = Window.InGame;
        GameManager.CurrentWindow = Window.InGame;
        GameManager.NextScene = Scene.MenuScene;

        TransitionManager.instance.CloseScene();
    }

    /// <summary>
    /// Clears both track arrays in place so the next scene starts with an all-zero layout, then
    /// loads the preloader, which is given the menu as its next scene.
    /// </summary>
    public void FinishCup()
    {
        CupManager.instance.FinishCup();
        GameManager.CurrentWindow = Window.MainMenu;
        for (int i = 0; i < GameManager.Track.Length; i++)
        {
            GameManager.Track[i] = 0;
        }
		for (int i = 0; i < GameManager.Track_rotates.Length; i++)
		{
			GameManager.Track_rotates[i] = 0;
		}
        GameManager.NextScene = Scene.MenuScene;
        GameManager.LoadScene(Scene.PreloaderScene, false);
    }

    public void setFoundScores(bool paramValue)
    {
        FoundScores = paramValue;
    }
	


    public void BackToMenuButton()
    {
        // Cancels every pending Invoke on this component so none fires during the transition.
        CancelInvoke();
        GameManager.IsPaused = false;
        GameManager.instance.ResetHighscoreList();
        GameManager.PreviousWindow = Window.InGame;
        GameManager.CurrentWindow = Window.InGame;
        // Checked before RaceState is set to Finish below, so leaving a tour race that is still
        // running resets the win streak, while leaving after a finish keeps it.
        if (GameManager.RaceState != RaceState.Finish && GameManager.CurrentGameMode == GameModes.Tour)
        {
            PlayerProgression.WinsInRow = 0;
        }
        GameManager.RaceState = RaceState.Finish;
        // Track-editor races go back to the editor scene; every other mode, Event included, ends
        // in BackToMainMenu.
        if (GameManager.CurrentGameMode == GameModes.TrackSend)
        {
            GameManager.CurrentWindow = Window.TrackEditor;
            GameManager.NextScene = Scene.TrackEditorScene;
            TransitionManager.instance.CloseScene(); 

        } else if(!string.IsNullOrEmpty(EventManager.CurrentPlayerEventSessionBestLapId) && GameManager.CurrentGameMode == GameModes.Event) {
            Debug.Log("Start Send Ghost: " + EventManager.CurrentPlayerEventSessionBestLapId);
            BackToMainMenu();
        } else {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// Clears the track arrays the same way FinishCup does, unpauses, and starts the menu
    /// transition before the player data is saved.
    /// </summary>
    public void BackToMainMenu()
    {

        for (int i = 0; i < GameManager.Track.Length; i++)

            GameManager.Track[i] = 0;
		for (int i = 0; i < GameManager.Track_rotates.Length; i++){

			GameManager.Track_rotates[i] = 0;}

	
        GameManager.IsPaused = false;

        GameManager.NextScene = Scene.MenuScene;
        TransitionManager.instance.CloseScene();
        DataUtils.SavePlayerData();
    }


    /// <summary>
    /// The reward passed to the ad is the coin amount for the tier the result dialog currently
    /// holds.
    /// </summary>
    public void ShowAd()
    {
        // Show a specific ad to the player
        FindObjectOfType<Bellaria.AdsSystem.AdsSystem>().ShowRewardedAdByPlacement(Bellaria.AdsSystem.AdsSystem.AdPlacement.RaceDouble,
            TimeAttackResultUI.TierCoins((int)HighscoreDialog.CurrentRewardTier));
    }
    public void ShowAdByPlacement(Bellaria.AdsSystem.AdsSystem.AdPlacement placement)
    {
        FindObjectOfType<Bellaria.AdsSystem.AdsSystem>().ShowRewardedAdByPlacement(placement);
    }

 

    public void StartScreenTransitionToRace()
    {

        // Delegates the whole transition animation to the animation handler.
        AnimationHandler.AnimateScreenTransitionFull();
    }
    public void ScreenTransitionOpenFrames()
    {

    }
    public void SetSendTrack()
    {
        // Forwards to the track values held by the game manager.
        GameManager.SendTrackValues.SendTrack();
    }
}
