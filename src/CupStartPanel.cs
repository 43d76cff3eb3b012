/*
 * Shows the selected cup map, the track's place in the cup and the cup's map count, then loads cup
 * ghosts before the race starts. OnEnable starts FindingPlayers and requests ghosts. Either the
 * ghost callback (on success or on error) or a 10-second timeout sets findReady. FindingPlayers
 * then schedules ContinueToRace two seconds later, which hides the loading icon and plays the race
 * start animation. OnDisable stops coroutines, cancels that pending Invoke and resets both flags,
 * so enabling the panel again starts a new cycle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

using Bellaria.Facebook;
using Bellaria.Azure;

using RaceCentral.Azure.Models;
using Bellaria.GhostSystem;

public class CupStartPanel : MonoBehaviour
{
    public MapPreviewManager MapPreview;
    public Text TrackNumText;
    public Text CupMapsNum;
    public GameObject LoadingIcon;

    private float waitTime;

    private bool findingPlayers;
    private bool findReady;

    private void OnEnable()
    {
        MapData mapData = CupManager.instance.GetSelectedMapData;
        if (mapData != null)
            MapPreview.SetMapPreview(mapData, null);
        // The track's index is zero-based, so 1 is added for display: index 2 shows as "3".
        TrackNumText.text = (CupManager.instance.GetIndexWithMapId(GameManager.CurrentTrackId) + 1).ToString();
        CupMapsNum.text = CupManager.instance.GetCupMapCount().ToString();

        findingPlayers = true;
        StartCoroutine(FindingPlayers());
        GetCupGhosts();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke("ContinueToRace");
        findingPlayers = false;
        findReady = false;
    }

    private void GetCupGhosts()
    {
        ShowScoreLoadingIcon();
        RaceCentralClient.GhostApi.GetCupPoolGhosts(GameManager.CurrentTrackId, CupManager.SelectedCup.CupPoolId, 10, CupGhostsCallback);
        // The timeout lets the race go ahead if the ghost request never calls back.
        StartCoroutine(WaitForTimeout(10f));
    }

    private void CupGhostsCallback(Result<System.Collections.Generic.List<GhostCarData>> ghost)
    {
        if (ghost.Success)
        {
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

        // This is set in both branches, so a failed request still moves on to the race.
        findReady = true;
    }

    private IEnumerator FindingPlayers()
    {
        while (findingPlayers)
        {
            waitTime += Time.deltaTime;
            // WaitUntil checks findReady every frame. The loop body runs once, because
            // findingPlayers is cleared right after.
            yield return new WaitUntil(() => findReady == true);
            findReady = false;
            findingPlayers = false;
            // ContinueToRace is invoked by name. OnDisable cancels it with the same string, so the
            // two must stay matched.
            Invoke("ContinueToRace", 2f);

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
