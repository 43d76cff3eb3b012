/*
 * Sends cup requests to the RaceCentral backend and applies the callback results to CupManager,
 * GameManager and the transition dialog. The cup preview that StartManager loads arrives through
 * OnCupLoadFinished, which is handled only while this component is enabled; its success path also
 * fetches the mailbox. Score and standing requests read CupManager.SelectedCup, while position
 * requests take their ids as arguments. A failed score, standing or mailbox request shows a fatal
 * error, while a failed join or position request only prints a message.
 */
using UnityEngine;
using RaceCentral;
using static RaceCentral.Enums;
using RaceCentral.Azure.Models;
using Bellaria.Azure;
using System.Collections.Generic;


public class CupBackendHandler : MonoBehaviour
{
	private static CupBackendHandler _instance;
	/// <summary>
	/// Found with FindObjectOfType on first access and cached; it stays null, and is searched for
	/// again on later access, while no instance exists in the scene.
	/// </summary>
	public static CupBackendHandler instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType<CupBackendHandler>();        
			}
			return _instance;
		}
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed handler from
	/// receiving cup load results.
	/// </summary>
	void OnEnable()
	{
		StartManager.OnCupLoadFinished += GetCupStartCallBack;
	}
	
	void OnDisable()
	{
		StartManager.OnCupLoadFinished -= GetCupStartCallBack;
	}
	
	void Start()
	{
	}
	
	
	public void GetCupScores( string trackId = null )
	{
		// A null or empty track id falls back to GameManager.CurrentTrackId, so calling this with
		// no argument requests scores for the current track.
		if(string.IsNullOrEmpty(trackId))
		{
			trackId = GameManager.CurrentTrackId;
		}

		// CupManager.SelectedCup must be set before this call, since both its CupId and CupPoolId
		// are read.
		RaceCentralClient.HighscoreApi.GetCupScore(trackId, 10, RaceCentral.Azure.Models.SortBy.Total, CupManager.SelectedCup.CupId, CupManager.SelectedCup.CupPoolId, GetCupscoreCallback);
	}
	
	
	public void GetCupStandings()
	{
		RaceCentralClient.CupApi.GetScoreboards(CupManager.SelectedCup.CupPoolId, GetCupStandingCallback);
	}


	public void GetCupPositions(string paramUserId, string paramPoolId)
	{
		RaceCentralClient.CupApi.GetCupPositions(paramUserId, paramPoolId, GetCupPositionsCallBack);
	}
	
	
	public void GetCupTracksStart()
	{
		RaceCentralClient.CupApi.Get(RefreshCup);
	}
	
    public void GetCupStartCallBack(Result<CupPreview> response)
    {
        if(response.Success)
        {            
			// Cups are cleared first, so the response replaces the previous list rather than
			// adding to it.
			CupManager.instance.ClearCups();			

            RaceCentralClient.MailboxApi.GetMessages(GetMessagesCallback);
			if( response.Data != null )
			{            
				CupManager.instance.RefreshTime = System.DateTime.UtcNow.TimeOfDay;
				CupManager.instance.AddCup(response.Data);
			}

			if (GameManager.IsActiveScene(Scene.MenuScene))
			{
				CupManager.instance.SetCupsFound(true);
			}
		}
		else
        {
            CupManager.instance.SetCupsFound(true);
            CupManager.instance.StartGetOnlineCups(false);
        }
			
		// The loading transition ends on both success and failure.
		UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
		
    }

    private void GetMessagesCallback(Result<Mailbox> response)
    {
        if (response.Success)
        {
            GameManager.instance.Mailbox = response.Data;
        }
        else
        {
            ErrorManager.ShowFatalError(response.Error.Message, "Error", null);            
        }
    }
	
	private void RefreshCup(Result<CupPreview> response)
	{
		if(response.Success)
		{
			CupManager.instance.RefreshTime = System.DateTime.UtcNow.TimeOfDay;
			CupManager.instance.AddCup(response.Data);		
			// After a refresh, Positions is reset to an empty list until GetCupPositionsCallBack
			// fills it again.
			CupManager.instance.Positions = new List<int?>();
		}
	}
	
	public void GetJoinCupCallBack(Result<string> response)
	{
		// The dialog phase is marked ready before the result is checked, so it advances even when
		// joining fails.
		UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
		if(response.Success)
		{
			CupManager.instance.ParticipateCup(response.Data, true);
		}
		else
		{
			MonoBehaviour.print("Couldn't join cup: " + response.Error.Message);
		}
	}
	
	
	public void GetCupscoreCallback(Result<CupScoreResult> response)
	{
		if(response.Success)
		{
			if(GameManager.CurrentWindow == Window.RaceMenu && GameManager.CurrentGameMode == GameModes.Cup)
			{
				MonoBehaviour.print(response.Data.Scores.Count);
			}
		}
		else
		{
			ErrorManager.ShowFatalError(response.Error.Message, "Error", null);
		}
		
	}


	public void GetCupStandingCallback(Result<List<CupStandingItem>> result)
	{
		if(result.Success)
		{
		}
		else
		{
			ErrorManager.ShowFatalError(result.Error.Message, "Error", null);
		}
	}
	
	
	public void GetCupPositionsCallBack(Result<List<int?>> response)
	{
		if(response.Success)
		{
			CupManager.instance.Positions = response.Data;
		}
		else
		{
			MonoBehaviour.print("Couldn't find cup positions: " + response.Error.Message);
		}
	}
}
