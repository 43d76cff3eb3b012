/*
 * Sends race results, track uploads and rating votes to the RaceCentralClient web APIs, and stores
 * the leaderboards and ghosts that come back. Request methods such as AddHighScore, AddTrack,
 * GetHighScores and RateTrack pick an API call based on GameManager.CurrentGameMode and pass one
 * of this class's callbacks. Those callbacks copy the returned scores, standings and player
 * position into GameManager's static fields and refresh InGameUIManager's highscore dialog. The
 * static HighscoreSaved and FindHighScores flags record the outcome for other code to read. Ghost
 * recordings are uploaded only from successful score-post callbacks, since the upload is keyed by
 * the highscore id in the response. Track lists and news arrive through StartManager's static
 * events, which are subscribed only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Bellaria.Azure;
using Bellaria.GhostSystem;
using RaceCentral.Azure;
using RaceCentral.UI;
using Bellaria.AnalyticsSystem;
using RaceCentral.Azure.Models;
using Bellaria.Localization;
using static RaceCentral.Enums;
using RaceCentral.System;

public class GameManagerBackendHandler : MonoBehaviour
{
    /// <summary>
    /// Set to true by the score-post callbacks once they have stored a returned leaderboard in the
    /// game scene; this class never sets it back to false.
    /// </summary>
    public static bool HighscoreSaved = false;
    /// <summary>
    /// True after a callback has stored scores in GameManager.HighScores. False after a failed tour
    /// or MyTracks post or a failed download. A failed cup post leaves it unchanged.
    /// </summary>
    public static bool FindHighScores = false;

    //General fields
    static GameManagerBackendHandler _instance = null;
    /// <summary>
    /// On first access the instance is found with FindObjectOfType and cached. It returns null
    /// while no active handler exists in the loaded scenes. If the cached object is destroyed,
    /// Unity's overloaded null check makes the next access search again.
    /// </summary>
    public static GameManagerBackendHandler instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(GameManagerBackendHandler)) as GameManagerBackendHandler;
            return _instance;
        }
    }

    void OnEnable()
    {
        // Both callbacks are removed in OnDisable, so a disabled or destroyed handler is not
        // called by StartManager's static events.
        StartManager.OnNewsLoadFinished += MailboxCallback;
        StartManager.OnLevelLoadFinished += GetSingleRaceTracksCallback;
    }

    void OnDisable()
    {
        StartManager.OnNewsLoadFinished -= MailboxCallback;
        StartManager.OnLevelLoadFinished -= GetSingleRaceTracksCallback;
    }

    /// <summary>
    /// Copies the car into the VehicleData shape the API expects, then posts the lap times for the
    /// current mode. Cup posts to the selected cup and pool with global filtering. MyTracks posts
    /// with league filtering. Every other mode goes down the tour path. Each post asks for the
    /// first page of ten scores (limit 10, offset 0).
    /// </summary>
    public void AddHighScore(string tempTrackNum, float bestLapTime, CarData paramCar,
        float paramTotal, List<float> paramLapTimes, string paramCupId, string paramPoolId, SortBy sortBy)
    {
        VehicleData car = new VehicleData()
        {
            Code = paramCar.Code,
            Skin = paramCar.Skin,
            GripUpgrades = paramCar.GripUpgrade,
            TopSpeedUpgrades = paramCar.TopSpeedUpgrade,
            TurnSpeedUpgrades = paramCar.TurnSpeedUpgrade
        };

        if (GameManager.CurrentGameMode == GameModes.Cup)
        {
            // The loading icons are shown before the request so that UpdateCupScoreCallback can
            // hide them, or swap them for failure icons, when the result arrives.
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().ShowScoreLoadingIcon();
            InGameUIManager.instance.HighscoreDialog.CupStandingsPanel.GetComponent<CupStandingsPanel>().ShowScoreLoadingIcon();
            RaceCentralClient.HighscoreApi.SendCupScore(tempTrackNum, paramLapTimes, car, paramCupId, paramPoolId, UpdateCupScoreCallback, 10, 0, sortBy, FilterBy.Global);
        }
        else if (GameManager.CurrentGameMode == GameModes.MyTracks)
        {
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().ShowScoreLoadingIcon();
            RaceCentralClient.HighscoreApi.SendMyTrackScore(tempTrackNum, paramLapTimes, car, UpdateMyTrackScoreCallback, 10, 0, sortBy, FilterBy.League);
        }
        else
        {
            // GameMode = Tour
            RewardTier tier = InGameUIManager.instance.HighscoreDialog.CurrentRewardTier;
            // The reward tier currently shown in the dialog is stored on the track before any
            // post, so the track records it even when the post below is skipped.
            OnlineTrackHandler.instance.UpdateTrackTier(GameManager.CurrentTrackId, tier);

            // Until the tour tutorial key is set (a missing key reads as 0), rewards are granted
            // locally from GetOfflineTourRewards and no score is sent. After that, the server
            // response is handled by UpdateTimeAttackScoreCallback.
            if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
            {
                PlayerProgression.UpdateStats(GetOfflineTourRewards(tier), StatsChangeType.GainedReward, Item.Default);
            }
            else
            {
                RaceCentralClient.HighscoreApi.SendTourScore(tempTrackNum, tier, paramLapTimes, car, UpdateTimeAttackScoreCallback, 10, 0, sortBy, FilterBy.League);
            }
        }
    }

    public void AddTrack(int slot, string paramBlocks, string paramRotations, string paramTypes, List<float> paramTargetTime, float paramTotalTime, VehicleData paramCar, string paramGhostData, string paramSpecials, int paramTrackValue, int paramLaps, string paramMapId = null)
    {
        // Sends the editor's serialized block, rotation, type and decoration strings, the target
        // lap times, the total time, the car and the ghost string in one map upload.
        // AddTrackCallback then either publishes the track and rewards the player or offers a
        // retry.
        RaceCentralClient.MapDataApi.Send(
            slot: slot,
            trackValue: paramTrackValue,
            laps: paramLaps,
            blocks: paramBlocks,
            rotations: paramRotations,
            types: paramTypes,
            decorations: paramSpecials,
            total: paramTotalTime,
            lapTimes: paramTargetTime,
            vehicle: paramCar,
            ghostCarDataString: paramGhostData,
            callback: AddTrackCallback
        );
    }

    /// <summary>
    /// Starts the leaderboard and ghost downloads for the track about to be raced, chosen by mode.
    /// Cup requests the top ten by total time in the selected pool, plus pool ghosts with a count
    /// of 10. Event hands off to EventBackendHandler. MyTracks requests friends' ghosts only when
    /// Facebook is connected and always requests the target ghost. Results arrive asynchronously in
    /// GetCupScoreCallback, MultiGhostCallback and GhostCallback.
    /// </summary>
    public void GetHighScores()
    {
        if (GameManager.CurrentGameMode == GameModes.Cup)
        {
            RaceCentralClient.HighscoreApi.GetCupScore(
                mapId: GameManager.CurrentTrackId,
                limit: 10,
                sortBy: SortBy.Total,
                cupId: CupManager.SelectedCup.CupId,
                cupPoolId: CupManager.SelectedCup.CupPoolId,
                callback: GetCupScoreCallback,
                offset: 0
            );
            RaceCentralClient.GhostApi.GetCupPoolGhosts(GameManager.CurrentTrackId, CupManager.SelectedCup.CupPoolId, 10, MultiGhostCallback);
        }
        else if (GameManager.CurrentGameMode == GameModes.Tour)
        {
        }
        else if (GameManager.CurrentGameMode == GameModes.Event)
        {
            EventBackendHandler.instance.GetSessionPlayerStatistics();
        }
        else if (GameManager.CurrentGameMode == GameModes.MyTracks)
        {
            if (Bellaria.Facebook.FacebookUtil.Connected)
                RaceCentralClient.GhostApi.GetFriendsGhostData(GameManager.CurrentTrackId, ScoreType.MyTracks, RaceCentralClient.GetFriendsList(false), MultiGhostCallback);
            RaceCentralClient.GhostApi.GetTargetGhostData(GameManager.CurrentTrackId, GhostCallback);
        }
    }

    public void GetFriendHighScores()
    {
        // Requests the first ten tour scores by total for the friends list. Nothing is requested
        // when Facebook is not connected.
        if (Bellaria.Facebook.FacebookUtil.Connected)
            RaceCentralClient.HighscoreApi.GetTourScore(GameManager.CurrentTrackId, 10, SortBy.Total, FilterBy.Global, GetFriendsScoreCallback, 0, RaceCentralClient.GetFriendsList(true));
    }

    #region website_callbacks

    public void RateTrack(string paramMapId)
    {
        // RateCallback receives the server's resulting rating as an int and passes it to
        // OnlineTrackHandler.
        RaceCentralClient.RatingApi.Vote(paramMapId, RateCallback);
    }

    public void GetNewsPreviews()
    {
        // Unlike MailboxCallback, this path does not update PlayerProgression.LastNewsCount.
        RaceCentralClient.MailboxApi.GetMessages(GetMessagesCallback);
    }

    private void GetMessagesCallback(Result<Mailbox> response)
    {
        if (response.Success)
        {
            GameManager.instance.Mailbox = response.Data;
        }
        else
            ErrorManager.ShowFatalError(response.Error.Message);
    }

    /// <summary>
    /// Handles the MyTracks score post. A successful response is used only while the game scene is
    /// active, so a result that arrives after the player leaves is dropped. The list is reset, then
    /// the top scores, the player's best total and the player's position are stored. The dialog is
    /// then filled from GameManager.HighScores.
    /// </summary>
    public void UpdateMyTrackScoreCallback(Result<PostScoreResult> response)
    {
        if (response.Success)
        {
            if (GameManager.IsActiveScene(Scene.GameScene))
            {
                InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().HideScoreLoadingIcon();
                GameManager.instance.ResetHighscoreList();
                HighscoreSaved = true;
                GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
                GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                GameManager.CurrentPlayerLeaderboardPosition = response.Data.PlayerScore.Position;
                InGameUIManager.instance.setFoundScores(true);
                InGameUIManager.instance.setScoreboardButtonInteractable(true);
                InGameUIManager.instance.HighscoreDialog.SetScores(GameManager.HighScores);
                FindHighScores = true;
                string ghostData = GhostManager.Instance.GetGhostDataAsString();
                // The ghost is uploaded under the returned highscore id only if GhostManager has
                // recorded data.
                if (!string.IsNullOrEmpty(ghostData))
                {
                    RaceCentralClient.GhostApi.SendGhost(response.Data.PlayerScore.Highscore.Id, ghostData, GhostManager.Version);
                }
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().FailLoadScoresIcon();
        }
    }

    /// <summary>
    /// Handles the tour score post. It updates the SignalR client's player record without raising a
    /// signal, and replaces the dialog's reward tier with the tier the server decided. Unlike the
    /// other post callbacks, it stores no leaderboard, and it uploads the ghost without checking
    /// which scene is active.
    /// </summary>
    public void UpdateTimeAttackScoreCallback(Result<NewPostTourScoreResult> response)
    {
        if (response.Success)
        {
            Bellaria.Azure.SignalR.Instance.UpdatePlayerNoSignal(response.Data.Player);
            InGameUIManager.instance.HighscoreDialog.CurrentRewardTier = response.Data.RewardTier.Value;

            string ghostData = GhostManager.Instance.GetGhostDataAsString();
            if (!string.IsNullOrEmpty(ghostData))
            {
                RaceCentralClient.GhostApi.SendGhost(response.Data.HighScoreId, ghostData, GhostManager.Version);
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().FailLoadScoresIcon();
        }
    }

    /// <summary>
    /// Handles a score post whose result only needs storing. It keeps the server list in
    /// GameManager.HighScores and orders it with SortHighScoreList, without refreshing the dialog.
    /// </summary>
    public void UpdateScoreCallback(Result<ScoreResult> response)
    {
        if (response.Success)
        {
            if (GameManager.IsActiveScene(Scene.GameScene))
            {
                HighscoreSaved = true;
                GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
                InGameUIManager.instance.setFoundScores(true);
                InGameUIManager.instance.setScoreboardButtonInteractable(true);
                GameManager.instance.SortHighScoreList();
                FindHighScores = true;
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
        }
    }

    /// <summary>
    /// Handles the cup score post. The shared state (player record, reset leaderboard, track
    /// completion, scores, cup standings and sort order) is written even outside the game scene.
    /// Only the UI refresh, the ghost upload and the analytics event wait for the game scene to be
    /// active.
    /// </summary>
    public void UpdateCupScoreCallback(Result<NewPostCupScoreResult> response)
    {
        if (response.Success)
        {
            Bellaria.Azure.SignalR.Instance.UpdatePlayerNoSignal(response.Data.Player);
            GameManager.instance.ResetHighscoreList();
            CupManager.instance.SetCupTrackCompleted(GameManager.CurrentTrackId);
            FindHighScores = true;
            print("Found " + response.Data.Scores.Count + " scores");
            GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
            GameManager.CupStandingScores = response.Data.ScoreboardItems;
            GameManager.instance.SortHighScoreList();

            if (GameManager.IsActiveScene(Scene.GameScene))
            {
                InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().HideScoreLoadingIcon();
                InGameUIManager.instance.HighscoreDialog.CupStandingsPanel.GetComponent<CupStandingsPanel>().HideScoreLoadingIcon();
                HighscoreSaved = true;
                InGameUIManager.instance.setFoundScores(true);
                InGameUIManager.instance.setScoreboardButtonInteractable(true);
                InGameUIManager.instance.HighscoreDialog.SetScores(GameManager.HighScores);
                InGameUIManager.instance.HighscoreDialog.SetCupStandings(GameManager.CupStandingScores);
                FindHighScores = true;
                string ghostData = GhostManager.Instance.GetGhostDataAsString();

                // The ghost is sent only when the server reports that the total improved, so a run
                // that did not beat the stored total uploads nothing.
                if (response.Data.TotalImproved && !string.IsNullOrEmpty(ghostData))
                {
                    RaceCentralClient.GhostApi.SendGhost(response.Data.PlayerScore.Highscore.Id, ghostData, GhostManager.Version);
                }

                // This is checked after SetCupTrackCompleted above, so the track just finished
                // counts toward cup completion.
                if (CupManager.instance.IsCupCompleted())
                {
                    CustomAnalyticEvents.SendCustomData("CupEvent", "DailyCup", "finished");
                }
            }
        }
        else
        {

            // A failed cup post turns both the result and standings loading icons into failure
            // icons.
            ErrorManager.ShowFatalError(response.Error.Message);
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().FailLoadScoresIcon();
            InGameUIManager.instance.HighscoreDialog.CupStandingsPanel.GetComponent<CupStandingsPanel>().FailLoadScoresIcon();
        }
    }

    /// <summary>
    /// Fills only the friends tab of the dialog. GameManager.HighScores and the player's position
    /// are not changed.
    /// </summary>
    public void GetFriendsScoreCallback(Result<TourScoreResult> response)
    {
        if (response.Success)
        {
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().HideScoreLoadingIcon();
            InGameUIManager.instance.HighscoreDialog.SetFriendScores(response.Data.Scores.Select(x => x.Highscore).ToList());
        }
        else
        {
            InGameUIManager.instance.HighscoreDialog.ResultPanel.GetComponent<ResultPanelUI>().FailLoadScoresIcon();
            ErrorManager.ShowFatalError("fail getting friend-scores: " + response.Error.Message);
        }
    }

    /// <summary>
    /// The download callbacks for tour, MyTracks and cup share one pattern. They reset the list,
    /// and then, only in the game scene, copy the scores, copy position and best total if the
    /// player has an entry, sort, and set FindHighScores. A null PlayerScore means position and
    /// best total are not written.
    /// </summary>
    public void GetTourScoreCallback(Result<TourScoreResult> response)
    {
        if (response.Success)
        {
            GameManager.instance.ResetHighscoreList();
            print("Found " + response.Data.Scores.Count + " scores");
            if (response.Success && GameManager.IsActiveScene(Scene.GameScene))
            {
                GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
                if (response.Data.PlayerScore != null)
                {
                    GameManager.CurrentPlayerLeaderboardPosition = response.Data.PlayerScore.Position;
                    GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                }
                GameManager.instance.SortHighScoreList();
                FindHighScores = true;
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
        }
    }

    /// <summary>
    /// Works like GetTourScoreCallback. When the player already has a score, it also requests their
    /// personal-best ghost, which GhostCallback adds to GhostManager.
    /// </summary>
    public void GetMyTracksScoreCallback(Result<TourScoreResult> response)
    {
        if (response.Success)
        {
            GameManager.instance.ResetHighscoreList();
            if (response.Success && GameManager.IsActiveScene(Scene.GameScene))
            {
                GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
                if (response.Data.PlayerScore != null)
                {
                    RaceCentralClient.GhostApi.GetPersonalBest(GameManager.CurrentTrackId, ScoreType.MyTracks, GhostCallback);
                    GameManager.CurrentPlayerLeaderboardPosition = response.Data.PlayerScore.Position;
                    GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                }
                GameManager.instance.SortHighScoreList();
                FindHighScores = true;
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
        }
    }


    public void GetCupScoreCallback(Result<CupScoreResult> response)
    {
        if (response.Success)
        {
            GameManager.instance.ResetHighscoreList();
            // The Count check stops an empty leaderboard from indexing entry 0 when logging the
            // top entry's vehicle code.
            if (response.Data.Scores.Count > 0) print("BestLap GhostCar: " + response.Data.Scores[0].Highscore.VehicleData.Code);
            if (response.Success && GameManager.IsActiveScene(Scene.GameScene))
            {
                GameManager.HighScores = response.Data.Scores.Select(x => x.Highscore).ToList();
                if (response.Data.PlayerScore != null)
                {
                    GameManager.CurrentPlayerLeaderboardPosition = response.Data.PlayerScore.Position;
                    GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                }
                GameManager.instance.SortHighScoreList();
                FindHighScores = true;
            }
        }
        else
        {
            FindHighScores = false;
            ErrorManager.ShowFatalError(response.Error.Message);
        }
    }

    /// <summary>
    /// A failed ghost download is not fatal. The exception goes to ErrorManager.SendError and the
    /// race continues without that ghost.
    /// </summary>
    private void GhostCallback(Result<GhostCarData> ghost)
    {
        if (ghost.Success)
        {
            GhostManager.Instance.AddGhost(ghost.Data);
        }
        else
        {
            ErrorManager.SendError(ghost.Error.Exception);
            Debug.Log(ghost.Error.Message);
        }
    }

    /// <summary>
    /// Ghosts are added in the order the server lists them, and an empty list adds none.
    /// </summary>
    private void MultiGhostCallback(Result<List<GhostCarData>> ghost)
    {
        if (ghost.Success)
        {
            Debug.Log("Ghosts ");
            for (int i = 0; i < ghost.Data.Count; i++)
            {
                GhostManager.Instance.AddGhost(ghost.Data[i]);
            }
        }
        else
        {
            ErrorManager.SendError(ghost.Error.Exception);
            Debug.Log(ghost.Error.Message);
        }
    }

    private void RateCallback(Result<int> response)
    {
        // Failed votes and votes made in Cup mode are ignored without showing any error.
        if (response.Success && GameManager.CurrentGameMode != GameModes.Cup)
        {
            OnlineTrackHandler.instance.setNewRating(GameManager.CurrentTrackId, response.Data);
        }
    }

    /// <summary>
    /// Replaces the active tour with the given previews. If a previous tour exists, its race marker
    /// positions are carried over; otherwise they start empty. Ratings are built in the same order
    /// as the map ids, so index i of MapIds and of OnlineTracksRatings refer to the same map. The
    /// found flag is set only when OnlineTrackHandler reports tracks. The tried flag is always set,
    /// and then career data is saved.
    /// </summary>
    public void SetTourTracks(List<TourMapPreview> paramTourMaps)
    {
        if (PlayerProgression.ActiveTour == null)
        {
            PlayerProgression.ActiveTour = new ActiveTourData()
            {
                MapIds = paramTourMaps.Select(x => x.MapData.Id).ToArray(),
                TourRaceMarkerPositions = new Vector2[0],
                MapDatas = paramTourMaps
            };
        }
        else
        {
            PlayerProgression.ActiveTour = new ActiveTourData()
            {
                MapIds = paramTourMaps.Select(x => x.MapData.Id).ToArray(),
                TourRaceMarkerPositions = PlayerProgression.ActiveTour.TourRaceMarkerPositions,
                MapDatas = paramTourMaps
            };
        }
        // Each preview's Score is cast to float. For example, previews scored 4 and 3 give ratings
        // [4, 3], aligned with MapIds.
        OnlineTrackHandler.OnlineTracksRatings = paramTourMaps.Select(x => (float)x.Score).ToList();

        if (OnlineTrackHandler.NumOfTracks > 0)
        {
            OnlineTrackHandler.instance.setFoundOnlineTracks(true);
        }
        OnlineTrackHandler.instance.setTryFoundOnlineTracks(true);
        DataUtils.SaveCareerData();
    }

    private void GetSingleRaceTracksCallback(Result<List<TourMapPreview>> response)
    {
        if (response.Success)
        {
            List<TourMapPreview> results = response.Data;
            // Old online track data is cleared first, so the new previews replace the previous
            // list instead of adding to it.
            OnlineTrackHandler.instance.ClearOnlineTracksData();
            SetTourTracks(results);
        }
        else
        {
            Debug.Log("Fail get tracks! " + response.Error.Message);
            ErrorManager.ShowFatalError(response.Error.Message);
            // The tried flag is set even on failure, so the attempt is recorded as finished
            // although no tracks were found.
            OnlineTrackHandler.instance.setTryFoundOnlineTracks(true);
        }
    }

    public void MailboxCallback(Result<Mailbox> response)
    {
        if (response.Success)
        {
            GameManager.instance.Mailbox = response.Data;
            // LastNewsCount is seeded from the message count only while it is 0. Later successful
            // loads leave the stored count alone.
            if (PlayerProgression.LastNewsCount == 0)
            {
                PlayerProgression.LastNewsCount = response.Data.ServerMessages.Count;
            }
        }
        else
            ErrorManager.ShowFatalError(response.Error.Message);
    }

    public void AddTrackCallback(Result<RaceCentral.Azure.Models.MapData> response)
    {
        // The transition dialog is released before checking the result, so it is dismissed on both
        // success and failure.
        UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
        if (response.Success)
        {
            // On success, the tutorial quest is checked and the local draft in the upload slot is
            // cleared. The player then returns to the main menu and the created-tracks stat goes
            // up by one.
            QuestManager.instance.Checker.TutorialQuestCheck(TutorialQuestType.CreateTrack);
            DataUtils.ClearMap(GameManager.SendTrackValues.Slot);
            // Only the first publish while LeagueTrackPublish is false pays coins and tickets,
            // indexed by the current league rank. The flag is then set, so later publishes pay
            // nothing while it stays true.
            if (!PlayerProgression.LeagueTrackPublish)
            {
                PlayerProgression.UpdateStats(new StatsTransaction(
                        Constants.TrackPublishCoinReward[PlayerProgression.GetCurrentLeagueRank],
                        Constants.TrackPublishTicketReward[PlayerProgression.GetCurrentLeagueRank],
                        0,
                        0), StatsChangeType.GainedReward, Item.Default);

                Achievements.TryUpdateTrackAchievements();
            }
            PlayerProgression.LeagueTrackPublish = true;
            InGameUIManager.instance.BackToMainMenu();
            PlayerProgression.LocalPlayerStats.createdTracks++;
        }
        else
            PopupManager.ShowConfirmation(string.Empty,
                BellariaLanguageManager.GetText("PopUp.TrackEditor.SendFail") + "\n\n" + BellariaLanguageManager.GetText("Common.Retry") + "?", PopupType.Information, GameManager.SendTrackValues.SendTrack, InGameUIManager.instance.BackToMainMenu);
    }

    /// <summary>
    /// Builds the tutorial tour reward for a tier. League points and experience come from config
    /// arrays at index 0 to 3 for First to Fourth, and coins from a fixed base per tier. Both
    /// multipliers are cast to int before multiplying, which drops any fraction: a coin multiplier
    /// of 1.5 on the First tier gives 800 * 1 = 800 coins. Experience is not multiplied. Any other
    /// tier leaves every amount at 0.
    /// </summary>
    StatsTransaction GetOfflineTourRewards(RewardTier tier)
    {
        int coins = 0, xp = 0, points = 0;
        switch (tier)
        {
            case RewardTier.First:
                points = RaceCentralClient.Config.TourRewardLeaguePoints[0] * (int)PlayerProgression.MultiplierData.NotCoinMultipliersCombined;
                xp = RaceCentralClient.Config.TourRewardExperiences[0];
                coins = 800 * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                break;
            case RewardTier.Second:
                points = RaceCentralClient.Config.TourRewardLeaguePoints[1] * (int)PlayerProgression.MultiplierData.NotCoinMultipliersCombined;
                xp = RaceCentralClient.Config.TourRewardExperiences[1];
                coins = 500 * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                break;
            case RewardTier.Third:
                points = RaceCentralClient.Config.TourRewardLeaguePoints[2] * (int)PlayerProgression.MultiplierData.NotCoinMultipliersCombined;
                xp = RaceCentralClient.Config.TourRewardExperiences[2];
                coins = 300 * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                break;
            case RewardTier.Fourth:
                points = RaceCentralClient.Config.TourRewardLeaguePoints[3] * (int)PlayerProgression.MultiplierData.NotCoinMultipliersCombined;
                xp = RaceCentralClient.Config.TourRewardExperiences[3];
                coins = 100 * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined;
                break;
        }

        // The second argument, which AddTrackCallback fills from the ticket reward table, stays 0
        // here.
        StatsTransaction reward = new StatsTransaction(coins, 0, xp, points);
        return reward;
    }

    bool GhostSendingAllowed(int ghostCount)
    {
        int ghostChance = 200 - ghostCount;
        int i = Random.Range(0, 200);
        if (i < ghostChance)
        {
            return true;
        }
        return false;
    }

    #endregion
}
