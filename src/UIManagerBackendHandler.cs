/*
 * A scene singleton that sends leaderboard requests through RaceCentralClient and handles the
 * asynchronous results, copying them into GameManager, PlayerProgression and OnlineTrackHandler.
 * GetScores and GetFriendScores fall back to the current track and request the top 10 sorted by
 * total; their results arrive later in the matching callbacks. GetTourScoreCallback only stores
 * scores that still belong to the current track, so a response that arrives after the player has
 * changed tracks does not overwrite newer data. GetTracksCallback records the server's map order
 * and marks the online track search as attempted whether or not it succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using Bellaria.Azure;
using Bellaria.Facebook;
using RaceCentral.Azure;
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;

public class UIManagerBackendHandler : MonoBehaviour {
    private static UIManagerBackendHandler _instance;

    /// <summary>
    /// Looked up with FindObjectOfType on first access and then cached; Unity's overloaded ==
    /// treats a destroyed component as null, so a destroyed instance triggers a fresh search, and
    /// the getter returns null if none is in the scene.
    /// </summary>
    public static UIManagerBackendHandler instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<UIManagerBackendHandler>();
            }
            return _instance;
        }
    }

    public GameObject OnlinePreview;
    public InputField CreateNameField;

    public void GetScores(string trackId = null) {
        if (string.IsNullOrEmpty(trackId)) {
            trackId = GameManager.CurrentTrackId;
        }

        // League-filtered top 10 for the track, delivered to GetTourScoreCallback.
        RaceCentralClient.HighscoreApi.GetTourScore(trackId, 10, SortBy.Total, FilterBy.League, GetTourScoreCallback, 0);
    }

    public void GetFriendScores(string trackId = null) {
        if (string.IsNullOrEmpty(trackId)) {
            trackId = GameManager.CurrentTrackId;
        }

        // Without a Facebook connection no request is sent and GetFriendsScoreCallback never runs.
        if (FacebookUtil.Connected) {
            RaceCentralClient.HighscoreApi.GetTourScore(trackId, 10, SortBy.Total, FilterBy.Global, GetFriendsScoreCallback, 0, RaceCentralClient.GetFriendsList(true));
        }
    }

    private void GetFriendsScoreCallback(Result<TourScoreResult> result) {
        if (result.Success) {
            if (result.Data.PlayerScore != null) {
            }
        } else {
        }
    }

    public void LogIn(Player existingPlayer) {
        LoginManager.instance.TryLoginPlayer();
    }

    public void UpdatePlayer() {
    }

    public void GetCupResults() {
    }

    public void GetTourScoreCallback(Result<TourScoreResult> response) {
        if (response.Success) {
            if (response.Data.Scores.Count > 0) {
                // Only the first entry's MapId is compared, on the assumption that all entries
                // share one map.
                if (response.Data.Scores[0].Highscore.MapId.Equals(GameManager.CurrentTrackId)) {
                    // A new list replaces GameManager.HighScores rather than adding to it.
                    GameManager.HighScores = new List<BaseHighscore>(response.Data.Scores.Select(x => x.Highscore));

                    if (response.Data.PlayerScore != null) {
                        // Left unchanged when the response carries no score for the player.
                        GameManager.CurrentPlayerBestTotal = response.Data.PlayerScore.Highscore.Total;
                    }
                }
            }
        } else {
            ErrorManager.ShowFatalError("Fail to load scores: " + response.Error.Message);
        }
    }

    public void GetTracksCallback(Result<List<TourMapPreview>> response) {
        // Called before the success check so the transition dialog advances on both success and
        // failure.
        UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
        if (response.Success) {
            // Old online track data is cleared before the new tour's map IDs are stored.
            OnlineTrackHandler.instance.ClearOnlineTracksData();

            // Save all map IDs in the order returned from server
            PlayerProgression.ActiveTour = new ActiveTourData {
                MapIds = response.Data.Select(x => x.MapData.Id).ToArray()
            };

            // The "found" flag is set only when tracks exist, while the "tried" flag is set in
            // both branches so that waiting code can tell a finished search from a pending one.
            if (OnlineTrackHandler.NumOfTracks > 0) {
                OnlineTrackHandler.instance.setFoundOnlineTracks(true);
            }
            OnlineTrackHandler.instance.setTryFoundOnlineTracks(true);
            // Persists career data after ActiveTour has been replaced.
            DataUtils.SaveCareerData();
        } else {
            ErrorManager.ShowFatalError(response.Error.Message);
            OnlineTrackHandler.instance.setTryFoundOnlineTracks(true);
        }
    }

    private void UpdatePlayerCallback(Result<Player> response) {
        // A null response logs a failure, while a non-null unsuccessful one logs nothing.
        if (response != null) {
            if (response.Success) {
                Debug.Log("Succesfully Updated PlayerData! Playerdata is now available in RaceCentralApi.Player");

                print("Experience: " + response.Data.Experience);
                print("Trophies: " + response.Data.LeaguePoints);
            }
        } else {
            print("Failed to Update PlayerData!");
        }
    }

    private void OpenChallengeCallback(Result<ChallengeData> response) {
    }

    private void ClaimCupRewardCallback(Result<RewardData> response) {
        if (response != null) {
            if (response.Data != null) {
            }
        }
    }

    public void UseTicketsCallback(Result<Player> response) {
        // Both outcomes only log; no player data is copied here.
        if (response.Success) {
            Debug.Log("responce success!");
            return;
        } else {
            Debug.Log("responce not success!");
        }
    }
}
