using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bellaria.Azure;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;

/// <summary>
/// The rest of GameManager: the window and mode the player is in, the car and track of the next
/// race, and the race itself (lap timing, the live race table, finishing and saving the score).
/// </summary>
public partial class GameManager
{
    private static GameManager _instance;

    public static GameManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GameManager>();
            return _instance;
        }
    }

    public static Enums.Window CurrentWindow;
    public static Enums.Window PreviousWindow;
    public static Enums.GameModes CurrentGameMode;
    public static Enums.MenuOverrideRedirects MenuRedirectTarget;
    public static string CurrentTrackId;
    public static CarData selectedCar = new CarData();

    /// <summary>
    /// The next race's track, cell by cell (Enums.TRACK_SIZE_MAX cells): block number, rotation,
    /// block type and decoration.
    /// </summary>
    public static int[] Track = new int[Enums.TRACK_SIZE_MAX];
    public static int[] Track_rotates = new int[Enums.TRACK_SIZE_MAX];
    public static int[] Track_Block_Type = new int[Enums.TRACK_SIZE_MAX];
    public static int[] Track_Block_Special = new int[Enums.TRACK_SIZE_MAX];
    /// <summary>
    /// The editor track being test driven and sent.
    /// </summary>
    public static EditorMapData SendTrackValues = new EditorMapData();
    public static Sprite CurrentTrackPreviewSpr;

    /// <summary>
    /// The theme of the next race's track: the type of its first cell that is not a decoration.
    /// </summary>
    public static Enums.TrackBlockCategory TrackCategory
    {
        get
        {
            int type = Track_Block_Type.FirstOrDefault(x => x != (int)Enums.TrackBlockCategory.Decoration);
            return (Enums.TrackBlockCategory)type;
        }
    }

    public static int LapsInRace = Enums.TRACK_SEND_LAPS;
    public static bool IsRaceStart;
    public static bool IsRaceFinish;
    public static bool IsPaused;
    public static bool isFirstLap;
    public static Enums.RaceState RaceState;
    /// <summary>
    /// The times of the laps driven in this race, in order.
    /// </summary>
    public static List<float> lapTimes = new List<float>();
    /// <summary>
    /// The live race table, one entry per driver; the player's entry carries the Nickname.
    /// </summary>
    public static List<RaceHighScoreEntry> RaceHighScore = new List<RaceHighScoreEntry>();

    public static List<BaseHighscore> HighScores = new List<BaseHighscore>();
    public static List<CupStandingItem> CupStandingScores = new List<CupStandingItem>();
    public static float CurrentPlayerBestTotal;
    public static int CurrentPlayerLeaderboardPosition;

    public static bool IsReset;
    public static bool saveTime;
    public static bool debugMode;
    /// <summary>
    /// The server clock, as last read.
    /// </summary>
    public static DateTime Now;

    /// <summary>
    /// The editor's test drive runs in its own scene.
    /// </summary>
    public static bool TestScene { get { return CurrentScene == Enums.Scene.TrackTestScene; } }

    public static string UserId { get { return RaceCentralClient.CurrentPlayer != null ? RaceCentralClient.CurrentPlayer.Id : null; } }
    public static string Nickname { get { return RaceCentralClient.CurrentPlayer != null ? RaceCentralClient.CurrentPlayer.Nickname : null; } }

    /// <summary>
    /// True when the mailbox holds more server messages than the player had seen.
    /// </summary>
    public static bool IsNewMessages
    {
        get
        {
            return instance != null && instance.Mailbox != null && instance.Mailbox.ServerMessages != null &&
                instance.Mailbox.ServerMessages.Count > PlayerProgression.LastNewsCount;
        }
    }

    // The mailbox fetched in the menu is still read when a race scene returns to it.
    static Mailbox mailbox;
    public Mailbox Mailbox { get { return mailbox; } set { mailbox = value; } }
    public MyTracksNotification Timer { get; set; }

    public delegate void RaceFinishedHandler(Enums.GameModes mode);
    public event RaceFinishedHandler OnRaceFinished;

    float currentLapTime;

    /// <summary>
    /// A freshly loaded scene has no race running yet.
    /// </summary>
    void Awake()
    {
        _instance = this;
        IsRaceStart = false;
        IsRaceFinish = false;
    }

    /// <summary>
    /// A race scene builds its track from the Track arrays as it starts.
    /// </summary>
    void Start()
    {
        if (CurrentScene == Enums.Scene.GameScene || TestScene)
            TrackManager.instance.setUpTrack();
    }

    void Update()
    {
        if (IsRaceStart && !IsRaceFinish && !IsPaused)
        {
            currentLapTime += Time.deltaTime;
            RaceHighScoreEntry entry = PlayerEntry;
            if (entry != null)
                entry.TotalRaceTime = lapTimes.Sum() + currentLapTime;
        }
    }

    /// <summary>
    /// Going to the background schedules the my-tracks notice for when the income is full (Timer);
    /// coming back clears every scheduled notice.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            NotificationManager.Instance.CancelAllScheculedLocalNotifications();
            return;
        }
        int seconds = Timer == null ? 0 : Timer.Seconds - (int)(DateTime.Now - Timer.SetTime).TotalSeconds;
        if (seconds > 0)
            NotificationManager.Instance.ScheculeLocalNotification((int)NotificationManager.NotificationType.TrackIncome,
                Bellaria.Localization.BellariaLanguageManager.GetText("Notification.TrackIncomeTitle"),
                Bellaria.Localization.BellariaLanguageManager.GetText("Notification.TrackIncomeDescription"), seconds);
    }

    static RaceHighScoreEntry PlayerEntry { get { return RaceHighScore.Find(x => x.Name == Nickname); } }

    /// <summary>
    /// Readies a new race: no laps driven, the race table holding the player only.
    /// </summary>
    public void SetUpRace()
    {
        IsRaceStart = false;
        IsRaceFinish = false;
        IsPaused = false;
        isFirstLap = true;
        RaceState = Enums.RaceState.Start;
        lapTimes = new List<float>();
        currentLapTime = 0;
        RaceHighScore.Clear();
        RaceHighScore.Add(new RaceHighScoreEntry { Name = Nickname });
        PlayerControl.instance.setHighscorelistNum(0);
    }

    /// <summary>
    /// Starts timing a lap with all checkpoints open again, the player's next one the first. The
    /// first call (at the start signal) starts the race.
    /// </summary>
    public void StartLap()
    {
        if (!IsRaceStart)
        {
            IsRaceStart = true;
            RaceState = Enums.RaceState.Race;
        }
        currentLapTime = 0;
        RaceHighScoreEntry entry = PlayerEntry;
        if (entry != null)
            entry.CurrentCheckpoint = 0;
        TrackManager.instance.setUpLap();
    }

    /// <summary>
    /// Records the lap just driven. The race is over after LapsInRace laps; an event session ends
    /// on the first lap that finishes after the session time.
    /// </summary>
    public void FinishLap()
    {
        if (!IsRaceStart || IsRaceFinish)
            return;

        lapTimes.Add(currentLapTime);
        currentLapTime = 0;
        isFirstLap = false;

        RaceHighScoreEntry entry = PlayerEntry;
        if (entry != null)
        {
            entry.Lap++;
            entry.TotalRaceTime = lapTimes.Sum();
        }

        if (CurrentGameMode == Enums.GameModes.Event)
        {
            SaveHighScore();
            EventManager.Instance.FinishEventLap();
            if (EventManager.Instance.IsEventLastLap(lapTimes.Sum()))
                FinishRace();
        }
        else if (lapTimes.Count >= LapsInRace)
        {
            FinishRace();
        }
    }

    public void getCheckPoint(GameObject checkpoint)
    {
        TrackManager.instance.getCheckpoint(checkpoint);
    }

    void FinishRace()
    {
        IsRaceFinish = true;
        RaceState = Enums.RaceState.Finish;

        if (OnRaceFinished != null)
            OnRaceFinished(CurrentGameMode);

        PlayerControl.instance.FinishRace();
        InGameUIManager.instance.ToggleRaceOverDialog(true, CurrentGameMode);

        float total = lapTimes.Sum();
        HighscoreDialog dialog = InGameUIManager.instance.HighscoreDialog;
        switch (CurrentGameMode)
        {
            case Enums.GameModes.Tour:
                dialog.CheckPlayerTourResults(HighScores, total, CurrentPlayerBestTotal, CurrentPlayerLeaderboardPosition);
                break;
            case Enums.GameModes.Cup:
                dialog.CheckPlayerCupResults(HighScores, total);
                break;
            case Enums.GameModes.Event:
                dialog.CheckPlayerEventResults(EventManager.CurrentPlayerEventSessionPosition ?? 0, lapTimes.Min());
                break;
            case Enums.GameModes.Boss:
                dialog.CheckPlayerBossResults(total, BossManager.Instance.SelectedBoss.BossHighScore.Total);
                break;
            case Enums.GameModes.TrackSend:
                // The test drive's time is the published track's target.
                SendTrackValues.TotalTime = total;
                break;
        }

        if (CurrentGameMode != Enums.GameModes.Event)
            SaveHighScore();
    }

    /// <summary>
    /// Sends the race's score to the server as the game mode needs it; also the retry after a
    /// failed send. Tour, cup and my-tracks races post their lap times at the finish; an event
    /// session posts each lap as it is driven (the server keeps the best).
    /// </summary>
    public void SaveHighScore()
    {
        float total = lapTimes.Sum();
        float bestLap = lapTimes.Min();
        switch (CurrentGameMode)
        {
            case Enums.GameModes.Tour:
            case Enums.GameModes.MyTracks:
                GameManagerBackendHandler.instance.AddHighScore(CurrentTrackId, bestLap, selectedCar, total, lapTimes, null, null, SortBy.Total);
                break;
            case Enums.GameModes.Cup:
                GameManagerBackendHandler.instance.AddHighScore(CurrentTrackId, bestLap, selectedCar, total, lapTimes,
                    CupManager.SelectedCup.CupId, CupManager.SelectedCup.CupPoolId, SortBy.Total);
                break;
            case Enums.GameModes.Event:
                float lap = lapTimes[lapTimes.Count - 1];
                RaceCentralClient.HighscoreApi.SendEventScore(CurrentTrackId, EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId,
                    lap, Vehicle(selectedCar), response => SendEventScoreCallback(response, lap));
                break;
        }
    }

    static VehicleData Vehicle(CarData car)
    {
        return new VehicleData
        {
            Code = car.Code,
            Skin = car.Skin,
            GripUpgrades = car.GripUpgrade,
            TopSpeedUpgrades = car.TopSpeedUpgrade,
            TurnSpeedUpgrades = car.TurnSpeedUpgrade
        };
    }

    /// <summary>
    /// Keeps the player's session position and tells the HUD; a new session best lap becomes the
    /// ghost's score.
    /// </summary>
    void SendEventScoreCallback(Result<PostEventScoreResult> response, float lap)
    {
        if (!response.Success)
        {
            ErrorManager.ShowFatalError(response.Error.Message);
            return;
        }

        EventManager.CurrentPlayerEventSessionPosition = response.Data.PlayerPosition;
        EventManager.EventSessionMiniScoreboard = response.Data.MiniScoreboard;

        if (EventManager.CurrentPlayerEventSessionBestLap == 0 || lap < EventManager.CurrentPlayerEventSessionBestLap)
        {
            EventManager.CurrentPlayerEventSessionBestLap = lap;
            EventManager.CurrentPlayerEventSessionBestLapId = response.Data.HighscoreId;
            EventManager.Instance.SendGhost();
        }
        InGameHUD.EventResultUpdated(response.Data.PlayerPosition);
    }

    /// <summary>
    /// Forgets the scores of the last track shown.
    /// </summary>
    public void ResetHighscoreList()
    {
        HighScores = new List<BaseHighscore>();
        CupStandingScores = new List<CupStandingItem>();
        CurrentPlayerBestTotal = 0;
        CurrentPlayerLeaderboardPosition = 0;
    }

    /// <summary>
    /// Orders the scoreboard by total time, fastest first.
    /// </summary>
    public void SortHighScoreList()
    {
        HighScores = HighScores.OrderBy(x => x.Total).ToList();
    }

    /// <summary>
    /// Puts this race into the scoreboard as the server would: the player's entry is added, or
    /// replaced when this race's total is faster.
    /// </summary>
    public void UpdateAndSetPlayerScore()
    {
        float total = lapTimes.Sum();
        BaseHighscore own = HighScores.Find(x => x.Player != null && x.Player.Id == UserId);
        if (own == null)
        {
            HighScores.Add(new BaseHighscore
            {
                MapId = CurrentTrackId,
                Player = (CompactPlayer)RaceCentralClient.CurrentPlayer ?? new CompactPlayer { Nickname = Nickname },
                VehicleData = Vehicle(selectedCar),
                BestLap = lapTimes.Min(),
                Total = total
            });
        }
        else if (total < own.Total)
        {
            own.Total = total;
            own.BestLap = lapTimes.Min();
        }
        SortHighScoreList();
    }

    /// <summary>
    /// The league multiplier follows the last boss beaten (Constants.LeagueReward); a stored value
    /// that differs is put right.
    /// </summary>
    public static void CheckMultiplierData(int lastBeatedBoss, float leagueMultiplier)
    {
        float multiplier = Constants.LeagueReward[Mathf.Clamp(lastBeatedBoss, 0, Constants.LeagueReward.Length - 1)];
        if (leagueMultiplier != multiplier)
            PlayerProgression.LeagueMultiplier = multiplier;
        if (PlayerProgression.MultiplierData != null)
            PlayerProgression.MultiplierData.LeagueMultiplier = multiplier;
    }

    /// <summary>
    /// Writes a time in seconds in one of the Enums.TIMEFORMAT_* formats (see the matching *_FORMAT
    /// constants); an unknown format gives minutes, seconds and milliseconds.
    /// </summary>
    public static string FloatToTime(float time, string format = Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND)
    {
        int ms = (int)Math.Round(time * 1000);
        int minutes = ms / 60000;
        int seconds = ms / 1000 % 60;
        int millis = ms % 1000;
        CultureInfo c = CultureInfo.InvariantCulture;
        switch (format)
        {
            case Enums.TIMEFORMAT_MINUTE_SECOND:
                return string.Format(c, Enums.TIMEFORMAT_MINUTE_SECOND_FORMAT, minutes, seconds, millis / 10);
            case Enums.TIMEFORMAT_SECONDS:
                return (ms / 1000f).ToString(Enums.TIMEFORMAT_SECONDS_FORMAT, c);
            case Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND_TOPCOMMA:
                return string.Format(c, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND_TOPCOMMA_FORMAT, ms / 1000, millis);
            case Enums.TIMEFORMAT_SECONDS_MILLISECONDS_TOPCOMMA:
                return string.Format(c, Enums.TIMEFORMAT_SECONDS_MILLISECONDS_TOPCOMMA_FORMAT, minutes, seconds, millis);
            case Enums.TIMEFORMAT_SPLIT:
                return string.Format(c, Enums.TIMEFORMAT_SPLIT_FORMAT, ms / 1000, millis);
            case Enums.TIMEFORMAT_MINUTE_SECOND_NO_MILLISECONDS:
                return string.Format(c, Enums.TIMEFORMAT_MINUTE_SECOND_NO_MILLISECONDS_FORMAT, minutes, seconds);
            default:
                return string.Format(c, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND_FORMAT, minutes, seconds, millis);
        }
    }
}

/// <summary>
/// A driver's standing in the live race table: laps done, the checkpoint reached on this lap and
/// the distance to the next one, the race time so far.
/// </summary>
public class RaceHighScoreEntry
{
    public string Name;
    public int Lap;
    public int CurrentCheckpoint;
    public float CheckpointDistance;
    public float TotalRaceTime;
    public int totalCheckPointsDriven;
}
