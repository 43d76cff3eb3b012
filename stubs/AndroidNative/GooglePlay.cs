// Stand-in for Stan's Assets Android Native Google Play game services (GooglePlayConnection, GooglePlayManager,
// GooglePlusAPI): there is no Google account here, so Connect answers SIGN_IN_REQUIRED; only a test that sets
// GooglePlayConnection.TestPlayerId gets a connection, as that player. Scores and achievements sent while connected
// are recorded in GooglePlayManager.SubmittedScores and UnlockedAchievements.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_CONNECTED, STATE_CONNECTING, STATE_DISCONNECTED }

public enum GP_ConnectionResultCode
{
    SUCCESS, SERVICE_MISSING, SERVICE_VERSION_UPDATE_REQUIRED, SERVICE_DISABLED, SIGN_IN_REQUIRED, INVALID_ACCOUNT,
    RESOLUTION_REQUIRED, NETWORK_ERROR, INTERNAL_ERROR, SERVICE_INVALID, DEVELOPER_ERROR, LICENSE_CHECK_FAILED,
    CANCELED, TIMEOUT, INTERRUPTED, DATE_INVALID, DRIVE_EXTERNAL_STORAGE_REQUIRED
}

public class GooglePlayConnectionResult
{
    internal GooglePlayConnectionResult(GP_ConnectionResultCode code) { this.code = code; }

    public GP_ConnectionResultCode code { get; private set; }

    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayerTemplate
{
    internal GooglePlayerTemplate(string playerId) { this.playerId = playerId; }

    public string playerId { get; private set; }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    /// <summary>For tests only: the Google player that a Connect signs in.</summary>
    public static string TestPlayerId;

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    // The answer comes on a later frame, on the main thread, as the plugin's does.
    public void Connect()
    {
        State = GPConnectionState.STATE_CONNECTING;
        string id = TestPlayerId;
        Engine.MainThread.Post(_ =>
        {
            GooglePlayManager.Instance.player = id == null ? null : new GooglePlayerTemplate(id);
            State = id == null ? GPConnectionState.STATE_DISCONNECTED : GPConnectionState.STATE_CONNECTED;
            if (ActionConnectionResultReceived != null)
                ActionConnectionResultReceived(new GooglePlayConnectionResult(id == null ? GP_ConnectionResultCode.SIGN_IN_REQUIRED : GP_ConnectionResultCode.SUCCESS));
        }, null);
    }

    public void Disconnect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        GooglePlayManager.Instance.player = null;
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public readonly Dictionary<string, long> SubmittedScores = new Dictionary<string, long>();
    public readonly List<string> UnlockedAchievements = new List<string>();

    public GooglePlayerTemplate player { get; internal set; }

    public void SubmitScoreById(string leaderboardId, long score) { SubmittedScores[leaderboardId] = score; }

    public void UnlockAchievementById(string achievementId)
    {
        if (!UnlockedAchievements.Contains(achievementId)) UnlockedAchievements.Add(achievementId);
    }

    // The Play Games screens; there is nothing to show here.
    public void ShowAchievementsUI() { }

    public void ShowLeaderBoardsUI() { }
}

public class GooglePlusAPI : Singleton<GooglePlusAPI>
{
    public void ClearDefaultAccount() { }
}
