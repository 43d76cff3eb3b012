/*
 * Forwards requests about the active event to the backend client and writes each successful
 * response into EventManager's static fields; failures are only logged. On enable it subscribes to
 * StartManager.OnEventLoadFinished, so a loaded event preview passes through GetEventStartCallback
 * into EventManager.SetEvent. The score queries read EventId and EventPoolId from
 * EventManager.ActiveEvent, so an event must be active first. The pool id is filled in only after
 * a successful join, when JoinEventCallback hands the returned string to ParticipateInEvent.
 */
using UnityEngine;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using System;
using System.Linq;

public class EventBackendHandler : MonoBehaviour
{
    private static EventBackendHandler _instance = null;

    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached; while no handler exists in the scene,
    /// each access searches again and returns null.
    /// </summary>
    public static EventBackendHandler instance {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EventBackendHandler>();
            }
            return _instance;
        }
    }

    public static bool ScoresGot;

    #region MonoBehaviour

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled handler stops receiving event-load
        // results.
        StartManager.OnEventLoadFinished += GetEventStartCallback;
    }

    void OnDisable()
    {
        StartManager.OnEventLoadFinished -= GetEventStartCallback;
    }

    #endregion

    #region Get Event Scores

    /// <summary>
    /// Both requests are sent at once. GetEventScoresCallback and GetPlayerStatsCallback both write
    /// CurrentPlayerEventSessionPosition, so whichever response arrives last decides the stored
    /// position.
    /// </summary>
    public void GetEventScores()
    {
        // top 10 player in event
        RaceCentralClient.EventApi.GetStatistics(EventManager.ActiveEvent.EventPoolId, GetEventStatisticsCallback);        

        // get player rank
        RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId, 10, SortBy.BestLap, GetEventScoresCallback, 0, null);
    }

    /// <summary>
    /// get session player stats
    /// </summary>
    public void GetSessionPlayerStatistics()
    {
        // Asks for three entries sorted by best lap; these fill the in-session mini scoreboard and
        // the player's own best lap and position.
        RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId, 3, SortBy.BestLap, GetPlayerStatsCallback);
    }

    /// <summary>
    /// get friends score
    /// </summary>
    public void GetEventFriendScores(string trackId = null)
    {
        // The friends query is sent only while Facebook is connected, with RaceCentralClient's
        // friends list as the filter.
        if (Bellaria.Facebook.FacebookUtil.Connected)
        {
            RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId, 10, SortBy.BestLap, GetFriendsScoreCallback, 0, RaceCentralClient.GetFriendsList(true));
        }
    }

    #endregion

    #region Join Event

    public void JoinEvent(string eventId, Action<Result<string>> paramCallBack)
    {
        RaceCentralClient.EventApi.Join(eventId, paramCallBack);
    }
    
    public void JoinEventCallback(Result<string> response)
    {
        // The transition dialog is released before the result is checked, so it moves on whether
        // the join succeeded or failed.
        UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
        if (response.Success)
        {
            // The returned string becomes ActiveEvent.EventPoolId, which every later score request
            // uses.
            EventManager.Instance.ParticipateInEvent(response.Data);
        }
        else
        {
            Debug.Log("Fail Join Event! " + response.Error);
        }
    }

    #endregion

    #region Event Scores

    /// <summary>
    /// Get event statistics (event score list, participants) callback
    /// </summary>
    /// <param name="response"></param>
    public void GetEventStatisticsCallback(Result<EventStatistics> response)
    {
        if (response.Success)
        {           
            // Both values are replaced outright, so EventScores now refers to the server's list.
            EventManager.EventScores = response.Data.TopScores;
            EventManager.Participants = response.Data.Participants; 
        }
        else
        {
            Debug.Log(response.Error.Message);
        }
    }

    public void GetEventScoresCallback(Result<ScoreResult> response)
    {
        if (response.Success)
        {
            EventManager.EventSessionScores = response.Data.Scores.Select(x => x.Highscore).ToList();
            // Without a player entry, the previously stored position is kept rather than cleared.
            if (response.Data.PlayerScore != null)
            {
                EventManager.CurrentPlayerEventSessionPosition = response.Data.PlayerScore.Position;
            }
        }
        else
        {
            Debug.Log(response.Error.Message);
        }
    }

    #endregion

    #region Event In Session

    public void GetPlayerStatsCallback(Result<ScoreResult> response)
    {
        if (response.Success)
        {
            EventManager.EventSessionMiniScoreboard = response.Data.Scores; 
            if (response.Data.PlayerScore != null)
            {
                EventManager.CurrentPlayerEventSessionBestLap = response.Data.PlayerScore.Highscore.BestLap;
                EventManager.CurrentPlayerEventSessionPosition = response.Data.PlayerScore.Position;
            }            
        }
        else
        {
            Debug.Log(response.Error.Message);
        }
    }

    private void GetFriendsScoreCallback(Result<ScoreResult> result)
    {
    }

    #endregion

    #region Event Start

    public void GetEventStartCallback(Result<EventPreview> response)
    {
        if (response.Success)
        {
            // A failed load leaves ActiveEvent as it was.
            EventManager.Instance.SetEvent(response.Data);
        }
        else
        {
            Debug.Log("No events available at the moment...");
        }
    }

    #endregion
}
