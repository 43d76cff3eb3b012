/*
 * Looks up and updates per-track data for the active tour, whose MapDatas list is read live
 * through PlayerProgression on every access. Track lookups scan that list by MapData.Id. Ratings
 * live in a separate static list that is read and written by the same index, so
 * OnlineTracksRatings must hold at least as many entries as there are tracks before GetTrackRate
 * or setNewRating finds a match. Tier state is stored on each TourMapPreview itself, and the tier
 * methods pick the next untiered track and test whether every track has a tier.
 */
using UnityEngine;
using System.Collections.Generic;
using RaceCentral.Azure.Models;

public class OnlineTrackHandler : MonoBehaviour {
    
    private static OnlineTrackHandler _instance;
	/// <summary>
	/// Finds a scene instance on first access and caches it; while none exists it returns null and
	/// searches again on each access.
	/// </summary>
	public static OnlineTrackHandler instance { 
		get { 
			if (_instance == null) _instance = FindObjectOfType<OnlineTrackHandler>();
			return _instance;
		}
	}
	

    public static List<TourMapPreview> OnlineTracks
    {
        get
        {
            return PlayerProgression.ActiveTour.MapDatas;
        }
    }

    public static int NumOfTracks
    {
        get 
        {
            return OnlineTracks.Count;
        }
        
    }
    private bool OnlineTrackFound;
    private bool tryOnlinetrackFound;

    public bool isFoundOnlineTracks()
    {
        return OnlineTrackFound;
    }

    public void setFoundOnlineTracks(bool paramValue)
    {
        OnlineTrackFound = paramValue;
    }

    public bool isTryFoundOnlineTracks()
    {
        return tryOnlinetrackFound;
    }

    public void setTryFoundOnlineTracks(bool paramValue)
    {
        tryOnlinetrackFound = paramValue;
    }


    public static List<float> OnlineTracksRatings = new List<float>();

    public static List<float> TourTierScores = new List<float>();

    /// <summary>
    /// Scans every track without breaking, so with duplicate ids the last match wins; returns 0
    /// when no id matches or paramTrackID is null.
    /// </summary>
    public float GetTrackRate(string paramTrackID)
    {
        float returnValue = 0f;
        for (int i = 0; i < NumOfTracks; i++)
        {
            if (OnlineTracks[i].MapData.Id != null)
            {
                if (OnlineTracks[i].MapData.Id.Equals(paramTrackID))
                {
                    returnValue = OnlineTracksRatings[i];
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Writes at the index of every matching track; an id that is not in the tour changes nothing.
    /// </summary>
    public void setNewRating(string paramMapId, float paramNewRating)
    {
        for (int i = 0; i < NumOfTracks; i++)
        {
            if (OnlineTracks[i].MapData.Id != null)
            {
                if (OnlineTracks[i].MapData.Id.Equals(paramMapId))
                {
                    OnlineTracksRatings[i] = paramNewRating;
                }
            }
        }

    }

    /// <summary>
    /// Returns 0 both when the first track matches and when none does, so callers can't tell a miss
    /// from index 0; with duplicate ids the last match wins.
    /// </summary>
    public int GetTrackIndexWithID(string paramID)
    {
        int returnValue = 0;
        for (int i = 0; i < NumOfTracks; i++)
        {
            if(!string.IsNullOrEmpty(OnlineTracks[i].MapData.Id))
            if (OnlineTracks[i].MapData.Id.Equals(paramID))
            {
                returnValue = i;
            }
        }

        return returnValue;
    }
    /// <summary>
    /// Returns the last matching preview, or null when no non-empty id matches.
    /// </summary>
    public TourMapPreview GetMapPreviewWithID(string paramID)
    {
        TourMapPreview returnValue = null;
        for (int i = 0; i < NumOfTracks; i++)
        {
            if (!string.IsNullOrEmpty(OnlineTracks[i].MapData.Id))
                if (OnlineTracks[i].MapData.Id.Equals(paramID))
                {
                    returnValue = OnlineTracks[i];
                }
        }

        return returnValue;
    }

    /// <summary>
    /// Throws if paramIndex is outside 0..NumOfTracks-1.
    /// </summary>
    public void SelectTrackWithIndex(int paramIndex)
    {
        GameManager.CurrentTrackId = OnlineTracks[paramIndex].MapData.Id;
    }

    /// <summary>
    /// Takes the first match, compared with ==, so a null paramId matches a track whose Id is null.
    /// Falls back to 3 laps both when no track matches and when the matched track stores 0 laps.
    /// </summary>
    public int GetTrackLapsWithId(string paramId)
    {
        bool flag = false;
        int returnValue = 3;
        for (int i = 0; i < NumOfTracks; i++)
        {
            if (OnlineTracks[i].MapData.Id == paramId)
            {
                if (flag == false)
                {
                    returnValue = OnlineTracks[i].MapData.Laps;
                    flag = true;
                }
            }
        }

        if (returnValue == 0)
        {
            Debug.Log("Radan kierrosmäärä on: " + returnValue);
            Debug.Log("Laitetaan kierros määräksi 3");
            returnValue = 3;
        }

        return returnValue;
    }


    /// <summary>
    /// Returns the id of the first track in list order that has no PlayerTier, or null when every
    /// track has one, including an empty tour.
    /// </summary>
    public string SelectTrackWithNextTier()
    {
        bool isTrackSelected = false;
        string returnValue = string.Empty;

        for (int i = 0; i < NumOfTracks; i++)
        {
            if (OnlineTracks[i].PlayerTier == null)
            {
                if (isTrackSelected == false)
                {
                    returnValue = OnlineTracks[i].MapData.Id;
                    isTrackSelected = true;
                }
            }
        }

        if(isTrackSelected == false) 
        {
            returnValue = null;

        }

        return returnValue;
    }


    public void UpdateTrackTier(string paramID, RewardTier paramTier)
    {
        for (int i = 0; i < NumOfTracks; i++)
        {
            if (!string.IsNullOrEmpty(OnlineTracks[i].MapData.Id))
            {
                if (OnlineTracks[i].MapData.Id.Equals(paramID))
                {
                    OnlineTracks[i].PlayerTier = paramTier;
                }
            }
        }
    }


    /// <summary>
    /// Counts the tracks that have a tier; an empty tour gives 0 &gt;= 0, so it reports true.
    /// </summary>
    public bool IsAllTracksTier()
    {
        bool returnValue = false;
        int tierTrackCount = 0;

        for (int i = 0; i < NumOfTracks; i++)
        {
            if (OnlineTracks[i].PlayerTier != null)
            {
                tierTrackCount++;
            }
        }

        if (tierTrackCount >= NumOfTracks)
        {
            returnValue = true;
        }
        return returnValue;
    }

    /// <summary>
    /// Clears only the ratings; TourTierScores and the tier values on the previews are left as they
    /// are.
    /// </summary>
    public void ClearOnlineTracksData()
    {
        OnlineTracksRatings.Clear();
    }
}
