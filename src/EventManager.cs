/// <summary>
/// Event manager class.
/// </summary>
using UnityEngine;
using System;
using System.Threading;
using Bellaria;
using Bellaria.Localization;
using static RaceCentral.Enums;
using RaceCentral.UI;
using Bellaria.GhostSystem;
using RaceCentral.Azure.Models;
using Bellaria.Azure;
using System.Collections.Generic;
using RaceCentral;

/// <summary>
/// Holds the active event and its cached scores in static members shared with EventBackendHandler,
/// and drives the event flow. SetEvent stores a loaded event and records when it arrived, JoinEvent
/// and ParticipateInEvent mark participation, StartEvent loads the event track into GameManager and
/// changes scene, and EventEnd clears everything and returns the UI to a non-event screen.
/// </summary>
public class EventManager : MonoBehaviour
{
    // event manager instance
    private static EventManager _instance;

    // reinforcement event data
    public static int? CurrentPlayerEventSessionPosition;
    /// <summary>
    /// Best lap and position from the last session score query; ResetCachedPlayerScores sets them
    /// back to 0 and null.
    /// </summary>
    public static float CurrentPlayerEventSessionBestLap;
    /// <summary>
    /// Id under which SendGhostAsyncCallback sends ghost data; it is reset to an empty string along
    /// with the other player scores.
    /// </summary>
    public static string CurrentPlayerEventSessionBestLapId;
    
    // for display event scoreboard list
    public static List<BaseHighscore> EventScores = new List<BaseHighscore>();
    /// <summary>
    /// Has no initial list, so it stays null until GetEventScoresCallback or EventEnd assigns one.
    /// </summary>
    public static List<BaseHighscore> EventSessionScores;
    public static List<ScoreboardItem> EventSessionMiniScoreboard = new List<ScoreboardItem>();

    // remaining time
    private TimeSpan timer;
    /// <summary>
    /// timer and EndTime are recomputed on each read of IsEventEnd, and GetRemainingEventTime reads
    /// them immediately afterwards, relying on that side effect.
    /// </summary>
    private TimeSpan EndTime;
    /// <summary>
    /// UTC time of day at which SetEvent stored the current event.
    /// </summary>
    public TimeSpan EventRefreshTime;
    // UTC date on which EventRefreshTime was taken
    private DateTime eventRefreshDate = DateTime.UtcNow.Date;

    /// <summary>
    /// Event Manager instance.
    /// </summary>
    /// <value>The instance.</value>
    public static EventManager Instance {
        // Same lazy lookup as EventBackendHandler.instance: cached once found, and searched again
        // while null.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EventManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Gets or sets the active event.
    /// </summary>
    /// <value>The active event.</value>
    public static EventPreview ActiveEvent { get; set; }
    public static int Participants { get; set; }

    public static bool IsParticipatedInEvent {
        get
        {
            bool participated = false;
            // False whenever no event is active, regardless of any earlier participation.
            if (EventManager.ActiveEvent != null && EventManager.ActiveEvent.Participated)
            {
                participated = true;
            }
            return participated;
        }
    }

    public static bool IsCarRentedInEvent {
        get
        {
            bool rented = false;
            // True only when the id stored by RentCar matches the active event, so a rental from
            // an earlier event does not count.
            if (EventManager.ActiveEvent != null && EventManager.ActiveEvent.EventId == PlayerProgression.CarRentedEventId)
            {
                rented = true;
            }
            return rented;
        }
    }

    public bool IsEvent {
        get
        {
            if (EventManager.ActiveEvent != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsEventEnd {
        get
        {
            if (EventManager.ActiveEvent != null)
            {
                // TimeLeft counts from the moment SetEvent ran, so both sides are measured from
                // midnight of that UTC date. Example: refresh at 10:00 with TimeLeft 5h gives
                // EndTime 15h. At 12:00 the same day, timer is 12h and 3h remain. At 01:00 the
                // next day, timer is 25h, the difference is negative, and the event has ended.
                this.timer = DateTime.UtcNow - this.eventRefreshDate;
                this.EndTime = (EventManager.ActiveEvent.TimeLeft + EventRefreshTime);
                if ((this.EndTime - timer) < TimeSpan.FromSeconds(0))
                {
                    return true;
                }
                return false;
            }
            else
            {
                // With no active event the event counts as ended, so CheckEventEnd then calls
                // EventEnd.
                return true;
            }
        }
    }

    /// <summary>
    /// Sets the event.
    /// </summary>
    /// <param name="paramEvent">Parameter event.</param>
    public void SetEvent(EventPreview paramEvent)
    {
        EventManager.ActiveEvent = paramEvent;
        // The event car's skin is reset to "0" whenever an event is stored.
        ActiveEvent.VehicleData.Skin = "0";

        // set start event refresh time
        DateTime refreshNow = DateTime.UtcNow;
        // Written through Instance, so the refresh time lands on the manager found in the scene;
        // IsEventEnd adds it to TimeLeft.
        EventManager.Instance.EventRefreshTime = refreshNow.TimeOfDay;
        EventManager.Instance.eventRefreshDate = refreshNow.Date;
        // Fills GameManager.instance.Mailbox, which OpenEvent reads for pending event results.
        RaceCentralClient.MailboxApi.GetMessages(this.GetMessagesCallback);
    }      

    private void GetMessagesCallback(Result<Mailbox> response)
    {
        if (response.Success)
        {                            
            GameManager.instance.Mailbox = response.Data;            
        }
        else
        {
            // A failed mailbox fetch is shown as a fatal error, whereas failed score requests are
            // only logged.
            ErrorManager.ShowFatalError(response.Error.Message, "Error");
        }
    }

    /// <summary>
    /// Joins the event.
    /// </summary>
    /// <param name="paramActionCallBack">Parameter action call back.</param>
    public void JoinEvent(Action<Result<string>> paramActionCallBack)
    {
        // Cached scores are cleared before the join request, so a previous event's scores are not
        // shown while the join is pending.
        this.ResetCachedEventScoreList();
        this.ResetCachedPlayerScores();
        EventBackendHandler.instance.JoinEvent(EventManager.ActiveEvent.EventId, paramActionCallBack);
    }

    /// <summary>
    /// Participates in event.
    /// </summary>
    public void ParticipateInEvent(string eventPoolId)
    {
        // Called with the string a successful join returns; from then on, score requests use this
        // pool id.
        ActiveEvent.Participated = true;
        EventManager.ActiveEvent.EventPoolId = eventPoolId;
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    private void OnApplicationPause(bool value)
    {
        /* reschedule local notification */
        if (value && EventManager.ActiveEvent != null)
        {
            // The notification is scheduled only once the event track has been started, because
            // StartEvent sets IsCompleted. It uses id 1, and the delay is TimeLeft truncated to
            // whole seconds.
            if(EventManager.ActiveEvent.MapPreview.IsCompleted)
            {
                try
                {
                    NotificationManager.Instance.ScheculeLocalNotification(
                            1,
                            BellariaLanguageManager.GetText("Notification.EventEndedTitle"),
                            BellariaLanguageManager.GetText("Notification.EventEndedDescription"),
                            (int)EventManager.ActiveEvent.TimeLeft.TotalSeconds
                     );
                }
                catch (Exception e)
                {
                    Debug.Log("Failed to add notifications: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Refresh the specified mapPreview.
    /// </summary>
    /// <param name="mapPreview">Map preview.</param>
    public void Refresh(MapPreview mapPreview)
    {
    }

    public void CheckEventEnd()
    {
        if(IsEventEnd)
        {
            this.EventEnd();
        }
    }

    public string GetRemainingEventTime()
    {
        string result = string.Empty;
        if (EventManager.ActiveEvent != null)
        {
            //check event time
            this.CheckEventEnd();
            // If the event just expired, EventEnd has already cleared ActiveEvent, but timer and
            // EndTime still hold the values just computed, so "0h 0m" is returned. When the two
            // are exactly equal, a zero span is formatted instead.
            if (this.timer > this.EndTime)
            {
                result = "0h 0m";
            }
            else
            {
                result = Utilities.GetTimeFormat(this.EndTime - this.timer, 2);
            }
        }
        else
        {
            // A dash is shown when no event is active.
            result = "-";
        }
        return result;    
    }

    /// <summary>
    /// Starts the check event.
    /// </summary>
    public void StartCheckEvent()
    {
        // StartEvent sets IsCompleted, so any start after the first is offered as a retry.
        if (EventManager.ActiveEvent.MapPreview.IsCompleted)   // retry
        {
            // With enough tickets, the first retry action charges the fee and the second is free.
            // Otherwise both actions start for free, and the third argument is false.
            if (PlayerProgression.Tickets >= RaceCentralClient.Config.EventRetryFee)
            {
                UIDialogManager.instance.ToggleRetry(
                    () => { this.StartEvent(RaceCentralClient.Config.EventRetryFee); },
                    () => { this.StartEvent(0); },
                    true,
                    RaceCentralClient.Config.EventRetryFee);
            }
            else
            {
                UIDialogManager.instance.ToggleRetry(
                    () => { this.StartEvent(0); },
                    () => { this.StartEvent(0); },
                    false,
                    RaceCentralClient.Config.EventRetryFee);
            }
        }
        else
        {
            StartEvent();
        }
    }

    public void StartEvent(int ticketCost = 0)
    {
        // A cost of zero or less deducts nothing; a positive cost is passed negated as the second
        // StatsTransaction value.
        if (ticketCost > 0)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(0, -ticketCost), StatsChangeType.UsedCurrency, RaceCentral.Azure.Models.Item.Retry);
        }

        // set map which has to rendered in game scene
        GameManager.CurrentTrackId = EventManager.ActiveEvent.MapPreview.MapData.Id;

        // Each comma-separated string must hold at least as many integer entries as the array its
        // loop iterates. Fewer entries, or a non-numeric entry, make a loop throw before the mode
        // and scene change.
        string[] parsed = Utilities.GetListFromCommaSeparated(EventManager.ActiveEvent.MapPreview.MapData.BlockCharacters);

        string[] parsedRotation = Utilities.GetListFromCommaSeparated(EventManager.ActiveEvent.MapPreview.MapData.RotationCharacters);

        string[] parsedTypes = Utilities.GetListFromCommaSeparated(EventManager.ActiveEvent.MapPreview.MapData.TypeCharacters);

        for (int i = 0; i < GameManager.Track.Length; i++)
        {
                GameManager.Track[i] = int.Parse(parsed[i]);
        }


        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_rotates[i] = int.Parse(parsedRotation[i]);
        }

        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_Block_Type[i] = int.Parse(parsedTypes[i]);
        }
        // set event state
        GameManager.CurrentGameMode = GameModes.Event;

        UIDialogManager.instance.ClosePlayerCard();

        // set map as completed map
        EventManager.ActiveEvent.MapPreview.IsCompleted = true;

        // set gamemanager -  go back button
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        // PreviousWindow is saved before CurrentWindow is overwritten, which keeps the return
        // target for the back button.
        GameManager.CurrentWindow = Window.InGame;

        // check quest - Event Quest progress
        QuestManager.instance.Checker.QuestCheck(RaceCentral.Enums.QuestType.Event, -1);

        GameManager.NextScene = Scene.GameScene;
        TransitionManager.instance.CloseScene();
        PopupManager.instance.CloseAllPopups();
    }

    /// <summary>
    /// Opens the event menu.
    /// </summary>
    public void OpenEvent()
    {
        // check if any results are waiting
        if (GameManager.instance.Mailbox.EventResults.Count > 0)
        {            
            // Only the first pending result is shown, and the event menu is not opened in this
            // branch.
            UIDialogManager.instance.ToggleEventResult(GameManager.instance.Mailbox.EventResults[0]);            
        }
        else
        {
            // set gamemode state
            GameManager.CurrentGameMode = GameModes.Event;
            if (EventManager.ActiveEvent != null)
            {
                // For an active event the player has not joined, only the game mode changes and no
                // menu opens.
                if(EventManager.ActiveEvent.Participated)
                {
                    // reset current highscore list
                    GameManager.instance.ResetHighscoreList();
                    GameManager.PreviousWindow = GameManager.CurrentWindow;
                    GameManager.CurrentWindow = Window.CareerMenu;                    
                    // open online garage
                    UIManager.instance.ToggleGaragePanel();

                    // select match box car
                    if (EventManager.ActiveEvent.VehicleData != null)
                    {
                        // As in SetEvent, the skin is forced to "0" before the event car is passed
                        // to the car selector.
                        EventManager.ActiveEvent.VehicleData.Skin = "0";
                        CarSelectHandler.instance.SetCarValues(null, EventManager.ActiveEvent.VehicleData);
                    }
                    else
                    {
                        Debug.Log("Not Found Car.. Set TestCar!");
                        // Without vehicle data, the fixed car from GetTestCar is used.
                        CarSelectHandler.instance.SetCarValues(new Car(), GetTestCar());
                    }

                    // select match box track
                    UIManager.instance.SelectTrack(EventManager.ActiveEvent.MapPreview.MapData.Id);
                }                
            }
            else
            {
                // open career menu
                UIManager.instance.ToggleMainMenu(MenuTabTypes.Career);
            }
        }
    }

    /// <summary>
    /// Sets the active map preview.
    /// </summary>
    private void SetActiveMapPreview()
    {
        // get map preview list parent
        Transform Window = GameObject.Find("OnlineTrackSelect/TrackView/Panel").GetComponent<Transform>();
        
        // Only one preview is created, at x = 0, so centerMap ends as 0 in both branches and the
        // bar is set to 0 again.
        float centerMap = 0f;

        // Unity destroys objects at the end of the frame, so childCount stays constant during this
        // loop and every old preview is removed.
        for (int i = 0; i < Window.childCount; i++)
        {
            GameObject.Destroy(Window.GetChild(i).gameObject);
        }
            
        RectTransform[] tracks = new RectTransform[1];
            
        // Window.parent.parent is expected to carry the ScrollRectSnap that positions the
        // previews.
        Window.parent.parent.GetComponent<ScrollRectSnap>().SetBarXposition(0);
        float trackPosition = 0;
            
        // create map items
        GameObject MapPiece = GameObject.Instantiate(UIManager.instance.OnlinePreview);
        MapPiece.transform.SetParent(Window);
        MapPiece.name = EventManager.ActiveEvent.MapPreview.MapData.Id;
            
        MapPreviewManager currentMapPreviewManager = MapPiece.GetComponent<MapPreviewManager>();
            
        tracks[0] = MapPiece.GetComponent<RectTransform>();
        
        MapPiece.GetComponent<RectTransform>().anchoredPosition = new Vector2(trackPosition, 0);
        currentMapPreviewManager.SetMapPreview(EventManager.ActiveEvent.MapPreview.MapData);
            
        if (MapPiece.name.Equals(GameManager.CurrentTrackId))
        {
            centerMap = MapPiece.GetComponent<RectTransform>().anchoredPosition.x;
        }
        // The image is hidden here and enabled again through tracks[0], the same object, once the
        // scroll positions are set.
        MapPiece.GetComponent<UnityEngine.UI.Image>().enabled = false;
        GameManager.CurrentTrackId = EventManager.ActiveEvent.MapPreview.MapData.Id;

        // set the maps
        Window.parent.parent.GetComponent<ScrollRectSnap>().SetObjectsTransforms(tracks);
        Window.parent.parent.GetComponent<ScrollRectSnap>().SetBarXposition(-(centerMap));
        tracks[0].GetComponent<UnityEngine.UI.Image>().enabled = true;
        tracks[0].GetComponent<BoxCollider2D>().enabled = true;
    }

    /// <summary>
    /// Builds an event from the first single-player track, with a 100-hour TimeLeft and the fixed
    /// car from GetTestCar.
    /// </summary>
    private EventPreview GetTestEvent()
    {
        EventPreview preview = new EventPreview();
        MapPreview map = new MapPreview();
        map.MapData = new MapData();
        map.MapData.BlockCharacters = SinglePlayerMaps.TRACKS[0];
        map.MapData.RotationCharacters = SinglePlayerMaps.TRACKSROTATION[0];
        map.MapData.TypeCharacters = SinglePlayerMaps.TRACKSBLOCKTYPE[0];

        preview.EventId = "000";
        preview.Name = "TEEST!";
        preview.MapPreview = map;
        preview.Participated = true;
        preview.TimeLeft = new TimeSpan(100, 0, 0);
        preview.VehicleData = GetTestCar();

        return preview; 
    }

    /// <summary>
    /// Fixed car with 14 upgrades each in grip, top speed and turn speed.
    /// </summary>
    private VehicleData GetTestCar()
    {
        VehicleData data = new VehicleData();
        data.GripUpgrades = 14;
        data.TopSpeedUpgrades = 14;
        data.TurnSpeedUpgrades = 14;
        data.Code = "Street3";

        return data;
    }

    /// <summary>
    /// When Event End go back to the startmenu and end event
    /// </summary>
    public void EventEnd() // event end set 
    {        
        Debug.Log("Event End!");
        // ActiveEvent is cleared first, so IsEvent and IsParticipatedInEvent become false and
        // later IsEventEnd reads report true at once.
        ActiveEvent = null;

        //set back cached highscores
        this.ResetCachedPlayerScores();
        this.ResetCachedEventScoreList();
        // Fresh lists are assigned rather than cleared, so references taken earlier keep the old
        // scores.
        EventManager.EventSessionScores = new List<BaseHighscore>();
        EventManager.EventSessionMiniScoreboard = new List<ScoreboardItem>();

        // in garage and gametype event
        if (GameManager.CurrentWindow == Window.GarageMenu && GameManager.CurrentGameMode == GameModes.Event)
        {
            // In the two menu branches nothing visible happens while UIManager.instance is null,
            // and when none of the three event cases matches, only the cached state is cleared.
            if (UIManager.instance != null)
            {
                // event message callback
                RaceCentralClient.MailboxApi.GetMessages(GameManagerBackendHandler.instance.MailboxCallback);
                UIManager.instance.ToggleCareerMenu(GameModes.Tour);
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.EventEnded"), PopupType.Information, null, RaceCentral.Enums.Size.Medium);
            }
        }
        // in careermenu and in gametype event
        else if (GameManager.CurrentWindow == Window.CareerMenu && GameManager.CurrentGameMode == GameModes.Event)
        {
            if (UIManager.instance != null)
            {
                // event message callback
                RaceCentralClient.MailboxApi.GetMessages(GameManagerBackendHandler.instance.MailboxCallback);
                UIManager.instance.GetMenu<CareerMenu>().OpenTourTab();
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.EventEnded"), PopupType.Information, null, RaceCentral.Enums.Size.Medium);
            }        
        }
        // in ingamemenu and in gametype event
        else if (GameManager.CurrentScene == Scene.GameScene && GameManager.CurrentGameMode == GameModes.Event)
        {
            // The race is marked finished before the popup; the popup's callback depends on
            // whether the game is paused.
            GameManager.RaceState = RaceState.Finish;
            // popup message callback
            if(!GameManager.IsPaused)
            {
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.EventEnded"), PopupType.Information, InGameUIManager.instance.BackToMainMenu, RaceCentral.Enums.Size.Medium);
            }
            else
            {
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.EventEnded"), PopupType.Information, InGameUIManager.instance.BackToMenuButton, RaceCentral.Enums.Size.Medium);
            }            
        }
    }

    /// <summary>
    /// Sends the current session scores.
    /// </summary>
    public void SendCurrentSessionScores()
    {

    }

    public void InGameEnd()
    {
    }

    /// <summary>
    /// Set Garage with event car
    /// </summary>
    public void SetGarage()
    {
        // The rent cost is set before the performance class is read, and RentCar later charges
        // this Cost.
        GameManager.selectedCar.Code = EventManager.ActiveEvent.VehicleData.Code;
        GameManager.selectedCar.Skin = EventManager.ActiveEvent.VehicleData.Skin;
        SetRentCost();
        // cache performance class        
        GameManager.selectedCar.CarPerformanceClass = TuningManager.instance.GetCarPerformanceClass();
    }

    /// <summary>
    /// Rents the car.
    /// </summary>
    public void RentCar()
    {
        // Recording the event id makes IsCarRentedInEvent true for this event. The amount charged
        // is the Cost that SetGarage set to the rent fee, so SetGarage must have run first.
        PlayerProgression.CarRentedEventId = ActiveEvent.EventId;
        PlayerProgression.UpdateStats(new StatsTransaction(0, -GameManager.selectedCar.Cost), StatsChangeType.UsedCurrency, RaceCentral.Azure.Models.Item.Rent);

        // check garage buttons
        UIManager.instance.GetMenu<GarageMenu>().CheckButtons(GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
        // save career data
        RaceCentral.System.DataUtils.SaveCareerData();
    }

    private void SetRentCost()
    {
        GameManager.selectedCar.Cost = RaceCentralClient.Config.EventRentFee;
    }

    /// <summary>
    /// Refreshes the player position.
    /// </summary>
    /// <param name="paramPosition">Parameter position.</param>
    public void RefreshPlayerPosition(int? paramPosition)
    {
    }

    /// <summary>
    /// Resets the cached player scores.
    /// </summary>
    public void ResetCachedPlayerScores()
    {
        // A null position means no session position is known.
        EventManager.CurrentPlayerEventSessionPosition = null;
        // clear player best lap
        EventManager.CurrentPlayerEventSessionBestLap = 0f;
        EventManager.CurrentPlayerEventSessionBestLapId = string.Empty;
    }

    /// <summary>
    /// Resets the cached event score list.
    /// </summary>
    public void ResetCachedEventScoreList()
    {
        // Empties the list in place, so any holder of the same reference also sees it empty.
        EventManager.EventScores.Clear();
    }

    /// <summary>
    /// Finishs the event lap.
    /// </summary>
    public void FinishEventLap()
    {
        // The end check runs before the lap is counted, so an expired event triggers EventEnd
        // while the race is still running.
        CheckEventEnd();
        GameManager.LapsInRace++;
        TrackManager.instance.SetPhysicObjectsDefaultPositions();
    }

    public bool IsEventLastLap(float paramTotalTime)
    {
        // The comparison is strict: with a 300-second session, a total of 300 is not the last lap,
        // but 300.1 is.
        if (paramTotalTime > ActiveEvent.SessionLengthSeconds)
        {
            return true;
        }
        return false;
    }

    public void SendGhost()
    {
        Debug.Log("Send Ghost!");
        // Ghost data is gathered on a new thread and handed to SendGhostAsyncCallback when ready.
        ThreadStart ghostRefTS = delegate {
            GhostManager.Instance.GetGhostDataAsStringAsync(SendGhostAsyncCallback);
        };
        Thread ghostRefThread = new Thread(ghostRefTS);
        ghostRefThread.Start();
    }

    private void SendGhostAsyncCallback(string ghostData)
    {
        // Sent under the cached best-lap id; null or empty data is only logged.
        if (!string.IsNullOrEmpty(ghostData))
        {
            RaceCentralClient.GhostApi.SendGhost(EventManager.CurrentPlayerEventSessionBestLapId, ghostData, GhostManager.Version);
        }
        else
        {
            Debug.Log("Ghost data null!");
        }
    }
}
