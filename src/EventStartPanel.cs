/*
 * Prepares an event race: it shows the event map and session time limit, then either loads ghosts
 * or simply continues after two seconds. With event ghosts enabled, it requests event pool ghosts.
 * When Facebook is connected with a non-empty friend list, it also requests friends' ghosts. Both
 * requests use EventGhostCallback, so the first reply (or the 10-second timeout) releases
 * FindingPlayers. FindingPlayers then invokes ContinueToRace after one second. A later second
 * reply still adds its ghosts while the panel is enabled. OnDisable stops coroutines, cancels the
 * pending ContinueToRace and resets the flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

using RaceCentral.Azure.Models;
using Bellaria.GhostSystem;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Facebook;

public class EventStartPanel : MonoBehaviour
{
    public Text TimeLimitText;
    public MapPreviewManager MapPreview;
    public GameObject LoadingIcon;

    private bool findingPlayers;
    private bool findReady;

    private void OnEnable()
    {
        MapData mapData = EventManager.ActiveEvent.MapPreview.MapData;

        TimeLimitText.text = GameManager.FloatToTime(EventManager.ActiveEvent.SessionLengthSeconds, "0:00").ToString();
        MapPreview.SetMapPreview(mapData, null);

        findingPlayers = true;
        StartCoroutine(FindingPlayers());

        // Without event ghosts no request is made, and the race is started directly after two
        // seconds.
        if (UIManager.EventGhostsEnabled)
            GetEventGhosts();
        else
            Invoke("ContinueToRace", 2f);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke("ContinueToRace");
        findingPlayers = false;
        findReady = false;
    }

    private void GetEventGhosts()
    {
        ShowScoreLoadingIcon();
        RaceCentralClient.GhostApi.GetEventGhosts(EventManager.ActiveEvent.EventPoolId, 4, EventGhostCallback);

        // The friends request is skipped unless Facebook is connected and the friend list holds at
        // least one entry.
        if (FacebookUtil.Connected && FacebookUtil.Friends != null && FacebookUtil.Friends.Count > 0)
            RaceCentralClient.GhostApi.GetFriendsGhostData(
                GameManager.CurrentTrackId, ScoreType.Event, RaceCentralClient.GetFriendsList(false), EventGhostCallback);

        StartCoroutine(WaitForTimeout(10f));
    }

    private void EventGhostCallback(Result<System.Collections.Generic.List<GhostCarData>> ghost)
    {
        if (ghost.Success)
        {
            for (int i = 0; i < ghost.Data.Count; i++)
            {
                // Cars listed in Constants.BOSSCARS keep their own skin. Every other ghost car
                // gets a random skin before it is added.
                if (!Constants.BOSSCARS.Contains(ghost.Data[i].Highscore.VehicleData.Code))
                {
                    string randomSkin = Utilities.FindRandomSkin();
                    ghost.Data[i].Highscore.VehicleData.Skin = randomSkin;
                }
                GhostManager.Instance.AddGhost(ghost.Data[i]);
            }
        }
        else
        {
            ErrorManager.SendError(ghost.Error.Exception);
            Debug.Log(ghost.Error.Message);
        }

        // This is reached on both success and failure, so an error still lets the race start.
        findReady = true;
    }

    private IEnumerator FindingPlayers()
    {
        while (findingPlayers)
        {
            yield return new WaitUntil(() => findReady == true);
            findReady = false;
            findingPlayers = false;
            // This delay is one second, while the ghosts-disabled path in OnEnable waits two.
            Invoke("ContinueToRace", 1f);
        }
        yield return null;
    }

    private IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);
        findReady = true;
    }

    private IEnumerator WaitForTimeout(float time)
    {
        yield return new WaitForSeconds(time);
        if (!findReady)
        {
            findReady = true;
        }
    }

    public void ShowScoreLoadingIcon()
    {
        LoadingIcon.SetActive(true);
        LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
    }
    public void HideScoreLoadingIcon()
    {
        LoadingIcon.SetActive(false);
    }

    private void ContinueToRace()
    {
        HideScoreLoadingIcon();
        InGameUIManager.instance.AnimationHandler.AnimateRaceStartEnd();
    }
}
