/*
 * Keeps the selected cup and a list of custom tracks, and answers menu and race code queries about
 * them by track index or by map id. SelectedCup is static, so it outlives this component and is
 * shared across scenes; most accessors read it without a null check and expect a cup to be set
 * first. Boolean flags follow the cup's lifecycle: started, unfinished, drivers ready, and online
 * cups fetched or found. Expiry is measured against UTC time of day. IsCupEnd refreshes timer and
 * EndTime, CheckCupEnd acts on it, and CupEndUI clears the cup and moves the player out of cup
 * screens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using RaceCentral.UI;
using System.Linq;
using Bellaria.Localization;

public class CupManager : MonoBehaviour
{
	// VARIABLES
	string CustomID = "";
	string DailyID = "";
	List<Driver> Drivers = new List<Driver>();
	List<CupMap> CustomTracks = new List<CupMap>();
	/// <summary>
	/// timer and EndTime are written by IsCupEnd and read afterwards by GetRemainingCupTime.
	/// </summary>
	TimeSpan timer;
	/// <summary>
	/// Time of day, compared against UTC, from which the cup's TimeLeft is counted.
	/// </summary>
	public TimeSpan RefreshTime;
	TimeSpan EndTime;
	bool CupUnfinish = false;
	bool CupStart = false;
	bool DriversSet = false;
	bool startGetOnlineCups = false;
	bool cupsFound = false;
	List<int?> _positions = new List<int?>();

    // PROPERTIES
    private static CupManager _instance;
    public static CupManager instance
    {
        get
        {
			if (!_instance)
			{
				_instance = FindObjectOfType<CupManager>();
			}

			return _instance;
        }
    }

    public static CupPreview SelectedCup { get; set; }

	private int CurrentRace
	{
		get
		{
			// Index of the cup track whose id equals GameManager.CurrentTrackId; with duplicates
			// the last match wins, and 0 is returned when none match.
			int selectedTrack = 0;
			for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
			{
				if(SelectedCup.MapPreviews[i].MapData.Id.Equals(GameManager.CurrentTrackId))
				{
					selectedTrack = i;
				}
			}

			return selectedTrack;
		}
	}

	public bool IsCupEnd
	{
		get
		{
			if(SelectedCup != null) 
			{
				// Compares time of day, counting a time earlier than RefreshTime as the next day;
				// the end is TimeLeft measured from RefreshTime.
				timer = DateTime.UtcNow.TimeOfDay;
				if (timer < RefreshTime)
					timer += TimeSpan.FromDays(1);
				// E.g. RefreshTime 06:00 and now 02:00 give timer 26:00; with TimeLeft 18h,
				// EndTime is 24:00, so the cup has ended.
				EndTime = SelectedCup.TimeLeft + RefreshTime;
				if (EndTime - timer < TimeSpan.FromSeconds(0))
					return true;
				else
					return false;
			}
			// With no cup selected, the cup counts as ended.
			return true;
		}
	}
	public List<int?> Positions
	{
		get
		{
			return _positions;
		}
		set
		{
			// Setting the list also redraws the career cup tab's bars, but only in Cup mode on the
			// career menu.
			_positions = value;

            if(GameManager.CurrentGameMode == GameModes.Cup && GameManager.CurrentWindow == Window.CareerMenu)
            {
                UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerCupTab>().UpdateBarPositions(_positions);
            }
		}
	}

	public MapData GetSelectedMapData
	{
		get
		{
            // Returns the first cup track matching the current track id, or null.
            for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
            {
                if (SelectedCup.MapPreviews[i].MapData.Id.Equals(GameManager.CurrentTrackId))
                {
                    return SelectedCup.MapPreviews[i].MapData;
                }
            }
            return null;
		}
	}
	// ---------------------------------
	public void setDriver(string paramName)
	{
		// Each call adds a new driver with zero points, even for a repeated name, and marks the
		// cup unfinished.
		Driver newDriver = new Driver();
		newDriver.Name = paramName;
		newDriver.Points = 0;
		print("driverName: " + paramName);
		Drivers.Add(newDriver);
		CupUnfinish = true;
	}
	public void SetUpCup()
	{
		// Starts a fresh cup: drivers are dropped and drivers-ready is reset, so drivers must be
		// set again.
		Drivers.Clear();
		CupUnfinish = true;
		CupStart = true;
		DriversSet = false;
	}
	public void setCurrentRace(int paramNextRace)
	{
		// Throws if the index is outside the cup's track list.
		GameManager.CurrentTrackId = GetCupTrackData(paramNextRace).Id;
	}
	public int GetCurrentRace ()
	{
		return CurrentRace;
	}
	public int getDriverPoints(string paramName)
	{
		// Returns the first driver with that name, or -1 when there is none.
		for (int i = 0; i < Drivers.Count; i++)
		{
			if (Drivers[i].Name.Equals(paramName))
			{
				return Drivers[i].Points;
			}
		}
		return -1;
	}
	public void FinishCup()
	{
		CupUnfinish = false;
		CupStart = false;
	}
	public bool IsCupUnfinish()
	{
		return CupUnfinish;
	}
	public bool IsStarted()
	{
		return CupStart;
	}
	public bool IsDriversReady()
	{
		return DriversSet;
	}
	public void SetDriversReady(bool paramValue)
	{
		DriversSet = paramValue;
	}
	public void StartGetOnlineCups(bool paramValue)
	{
		startGetOnlineCups = paramValue;
	}
	public void SetCupsFound(bool paramIsFound)
	{
		cupsFound = paramIsFound;
	}
	public bool IsCupsFound()
	{
		return cupsFound;
	}
	public bool isCustomTracks()
	{
        // A started online fetch counts as having tracks even while the list is empty.
        if (CustomTracks.Count > 0 || startGetOnlineCups)
            return true;
        else
            return false;
    }
    public bool isCupTracks()
    {
        // A null cup or null track list gives false; otherwise the same rule as isCustomTracks
        // applies.
        if(SelectedCup != null && SelectedCup.MapPreviews != null)
        {
            if (SelectedCup.MapPreviews.Count > 0 || startGetOnlineCups)
                return true;
            else
                return false;
        }
        else
        {
            return false;
        }
    }
	public void AddCup(CupPreview paramCup)
	{
		SelectedCup = paramCup;
	}
	public void ParticipateCup(string cupPoolId, bool paramParticipate = true)
	{
		SelectedCup.CupPoolId = cupPoolId;
        SelectedCup.Participated = paramParticipate;
    }
    void OnApplicationPause(bool value)
    {
        // On pause, if any cup track is completed, a local notification is scheduled TimeLeft
        // seconds ahead; a failure is only logged, so pausing continues.
        if (value)
        {
            if (SelectedCup != null && SelectedCup.MapPreviews != null)
            {
                if (SelectedCup.MapPreviews.Where(x => x.IsCompleted).Any())
                {
                    try
                    {
                        NotificationManager.Instance.ScheculeLocalNotification(0, BellariaLanguageManager.GetText("Notification.CupEndedTitle"), BellariaLanguageManager.GetText("Notification.CupEndedDescription"), (int)SelectedCup.TimeLeft.TotalSeconds);
                    }
                    catch (System.Exception ex)
                    {

                        Debug.Log("Failed to add notifications: " + ex.Message);

                    }
                }
            }
        }
    }
	public bool IsParticipatedInCup(string paramCupId)
	{
		bool isParticipated = false;
		// Only the selected cup can report participation; any other id gives false.
		if (paramCupId == SelectedCup.CupId)
		{
			isParticipated = SelectedCup.Participated;
		}
		return isParticipated;
	}
    public bool IsParticipatedInCup()
    {
        bool isParticipated = false;
        isParticipated = SelectedCup.Participated;
        return isParticipated;
    }
	public string getCupId()
	{
		string CupID = string.Empty;
        // Returns an empty string when no cup is selected.
        if(SelectedCup != null) 
            CupID = SelectedCup.CupId;
		return CupID;
	}
	public TimeSpan GetCupTimeLeft() {
		return SelectedCup.TimeLeft;
	}
	public string getCupPoolId()
	{
		return SelectedCup.CupPoolId;
	}
	public int GetCupJoinPrice ()
	{
		return SelectedCup.EntryFee;
	}
	public string GetCupTrackBlocks(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].MapData.BlockCharacters;
	}
	public string GetCupTrackRotations(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].MapData.RotationCharacters;
	}
	public string GetCupTrackTypes(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].MapData.TypeCharacters;
	}
	public MapData GetCupTrackData(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].MapData;
	}
	public string GetCupName()
	{
		string CupName = "Default";
		CupName = SelectedCup.Name;
		return CupName;
	}
	public string GetCupID(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].MapData.Id;
	}
	public float GetCupRating(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].Score;
	}
	public int GetCupMapCount()
	{
		return SelectedCup.MapPreviews.Count;
	}
	public bool IsCupTrackCompleted(int paramTrack)
	{
		return SelectedCup.MapPreviews[paramTrack].IsCompleted;
	}
	/// <summary>
	/// Last match wins; returns false when the id is not in the cup.
	/// </summary>
	public bool IsCupTrackCompleted(string paramTrackId)
	{
		bool value = false;
		for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (SelectedCup.MapPreviews[i].MapData.Id.Equals(paramTrackId))
			{
				value = SelectedCup.MapPreviews[i].IsCompleted;
			}
		}
		return value;
	}
	public void SetCupTrackCompleted(string paramTrackID)
	{
		for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (SelectedCup.MapPreviews[i].MapData.Id.Equals(paramTrackID))
			{
				SelectedCup.MapPreviews[i].IsCompleted = true;
			}
		}
	}
	/// <summary>
	/// Counts completed tracks rather than finding the first open one: 2 done of 4 gives 2,
	/// whichever tracks they are.
	/// </summary>
	public int GetCupCurrentRace()
	{
		int currentRace = 0;
		for(int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (SelectedCup.MapPreviews[i].IsCompleted)
			{
				currentRace += 1;
			}
		}
		return currentRace;
	}
	/// <summary>
	/// Also true for a cup with no tracks.
	/// </summary>
	public bool IsCupCompleted()
	{
		for(int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if(!SelectedCup.MapPreviews[i].IsCompleted)
			{
				return false;
			}
		}
		return true;
	}
	public string GetCustomTrackBlocks(int paramTrack)
	{
		return CustomTracks[paramTrack].Map.BlockCharacters;
	}
	public string GetCustomTrackRotations(int paramTrack)
	{
		return CustomTracks[paramTrack].Map.RotationCharacters;
	}
	public string GetCustomTrackTypes(int paramTrack)
	{
		return CustomTracks[paramTrack].Map.TypeCharacters;
	}
	public MapData GetCustomTrackData(int paramTrack)
	{
		return CustomTracks[paramTrack].Map;
	}
	public string GetCustomID(int paramTrack)
	{
		return CustomTracks[paramTrack].Map.Id;
	}
	public float GetCustomRating(int paramTrack)
	{
		return CustomTracks[paramTrack].Rating;
	}
	public int GetCustomCount()
	{
		return CustomTracks.Count;
	}
	public bool IsCustomTrackCompleted(int paramTrack)
	{
		return CustomTracks[paramTrack].Completed;
	}
	/// <summary>
	/// Same lookup over the custom tracks: last match wins, false when the id is absent.
	/// </summary>
	public bool IsCustomTrackCompleted(string paramTrackId)
	{
		bool value = false;
		for (int i = 0; i < CustomTracks.Count; i++)
		{
			if (CustomTracks[i].Map.Id.Equals(paramTrackId))
			{
				value = CustomTracks[i].Completed;
			}
		}
		return value;
	}
	public void SetCustomTrackCompleted(string paramTrackID)
	{
		for (int i = 0; i < CustomTracks.Count; i++)
		{
			if (CustomTracks[i].Map.Id.Equals(paramTrackID))
			{
				CustomTracks[i].Completed = true;
			}
		}
	}
	public int GetCustomCurrentRace()
	{
		int currentRace = 0;
		for(int i = 0; i < CustomTracks.Count; i++)
		{
			if (CustomTracks[i].Completed)
			{
				currentRace += 1;
			}
		}
		return currentRace;
	}
	public void SelectTrackWithIndex(int paramIndex)
	{
		GameManager.CurrentTrackId = SelectedCup.MapPreviews[paramIndex].MapData.Id;
	}
	public int GetIndexWithMapId(string paramId)
	{
		// Last matching index, or -1 when the id is absent.
		int mapIndex = -1;
		for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (SelectedCup.MapPreviews[i].MapData.Id.Equals(paramId))
			{
				mapIndex = i;
			}
		}
		return mapIndex;
	}
	public string SelectNextTracks()
	{
		bool nextTrackSelected = false;
		string nextTrackID = string.Empty;
		// Returns the first incomplete track; when all are completed it falls back to the first
		// track.
		for(int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (!SelectedCup.MapPreviews[i].IsCompleted && !nextTrackSelected)
			{
				nextTrackID = SelectedCup.MapPreviews[i].MapData.Id;
				nextTrackSelected = true;
			}
		}
		if (!nextTrackSelected)
		{
			nextTrackID = SelectedCup.MapPreviews[0].MapData.Id;
		}
		return nextTrackID;
	}

	/// <summary>
	/// Drops the custom tracks, the selected cup and the found flag; ClearCustomCup below drops
	/// only the custom tracks.
	/// </summary>
	public void ClearCups() {
        CustomTracks = new List<CupMap>();
        SelectedCup = null;
        cupsFound = false;
    }

    public void ClearCustomCup() {
        CustomTracks = new List<CupMap>();
    }

    public void CheckCupEnd () {
		// An ended cup is cleared before CupEndUI runs, and CupEndUI clears it again itself.
		if (IsCupEnd)
        {
            SelectedCup = null;
            CupEndUI();
        }
	}

	public string GetRemainingCupTime()  
	{
		string RemainingTime = string.Empty;
		if (SelectedCup != null)
		{
            // CheckCupEnd must come first, because through IsCupEnd it refreshes timer and
            // EndTime, which the comparison below reads. An ended cup shows 0h 0m; otherwise
            // EndTime minus timer is formatted.
            CheckCupEnd();
            if (timer > EndTime)
			{
				RemainingTime = "0h 0m";
			}
			else
			{
				RemainingTime = Bellaria.Utilities.GetTimeFormat(EndTime - timer,2);

            }
		}
		else
		{
			RemainingTime = "-";
		}
		return RemainingTime;
	}
	public void CupEndUI()
	{
        Debug.Log("Cup end!");
        // The handling depends on where the player is in Cup mode. Garage and career menu refresh
        // the mailbox and move to the tour view. A race is marked finished, and the popup's return
        // callback is chosen by pause state. In any other case only SelectedCup is cleared.
        if(GameManager.CurrentWindow == Window.GarageMenu && GameManager.CurrentGameMode == GameModes.Cup)
        {
            if(UIManager.instance != null)
            {
                RaceCentralClient.MailboxApi.GetMessages(GameManagerBackendHandler.instance.MailboxCallback);
                UIManager.instance.ToggleCareerMenu(GameModes.Tour);
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.CupEnded"), PopupType.Information, null,  Size.Medium);
            }
        }
		else if (GameManager.CurrentWindow == Window.CareerMenu && GameManager.CurrentGameMode == GameModes.Cup)
        {
            if (UIManager.instance != null)
            {
                RaceCentralClient.MailboxApi.GetMessages(GameManagerBackendHandler.instance.MailboxCallback);
                UIManager.instance.GetMenu<CareerMenu>().OpenTourTab();
                PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.CupEnded"), PopupType.Information, null, Size.Medium);
            }
        }
        else if (GameManager.IsActiveScene(Scene.GameScene) && GameManager.CurrentGameMode == GameModes.Cup)
        {
            if (InGameUIManager.instance != null)
            {
                GameManager.RaceState = RaceState.Finish;
                if (!GameManager.IsPaused)
                {
                    PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.CupEnded"), PopupType.Information, InGameUIManager.instance.BackToMainMenu, Size.Medium);
                }
                else
                {
                    PopupManager.ShowNotification(string.Empty, BellariaLanguageManager.GetText("Common.CupEnded"), PopupType.Information, InGameUIManager.instance.BackToMenuButton, Size.Medium);
                }
            }
		}
		SelectedCup = null;
	}
	public int GetTrackLapsWithId(string paramId)
	{
		bool findTrack = false;
		// Laps come from the first matching track, with 3 used when the id is absent or the stored
		// count is 0.
		int laps = 3;
		for (int i = 0; i < SelectedCup.MapPreviews.Count; i++)
		{
			if (SelectedCup.MapPreviews[i].MapData.Id == paramId && !findTrack)
			{
				laps = SelectedCup.MapPreviews[i].MapData.Laps;
				findTrack = true;
			}
		}
		if(laps == 0)
		{
			Debug.Log("Radan kierrosmäärä on: " + laps);
			Debug.Log("Laitetaan kierros määräksi 3");
			laps = 3;
		}
		return laps;
	}
	public void SetNewCup(CupPreview newCupPreview)
	{
		SelectedCup = newCupPreview;
	}
	public void FindCupPositions(string paramUserId)
	{
		// Hands the request to CupBackendHandler with the selected cup's pool id; nothing is
		// returned here.
		CupBackendHandler.instance.GetCupPositions(paramUserId, getCupPoolId());
	}

	public void FinishCupLap()
	{
		// Each finished lap re-checks expiry, so a cup that ends mid-race is caught at the next
		// lap.
		CheckCupEnd();
	}
}
