/*
 * Shows what finishing the current tour would pay at the player's progress so far. OnEnable sums
 * per-track points from each online track's PlayerTier into the static ProgressPoints, and
 * TierCalculator turns that total into a reward index. The index picks the coin, experience and
 * league point rewards, which are scaled by the player's multipliers before display. The leave
 * button asks for confirmation and, after a 2 second transition, asks the server to leave the
 * active tour and reloads the tour tracks.
 */
using System;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;

namespace RaceCentral.UI
{
    public class TourInfoDialog : BaseMenuDialog
	{
		private const float TOUR_TIER_MAX_POINTS	= 30.0f; 
		private const float TOUR_TIER_1_LIMIT 		= 28.0f; 
		private const float TOUR_TIER_2_LIMIT		= 22.0f; 
		private const float TOUR_TIER_3_LIMIT		= 16.0f; 
		private const int 	TOUR_TIER_POINTS_1		= 10;  
		private const int 	TOUR_TIER_POINTS_2		= 8;  
		private const int 	TOUR_TIER_POINTS_3		= 6;  
		private const int 	TOUR_TIER_POINTS_4		= 4;  
		[Header("Value Fields")]
		public Text			CoinTextField;
		public Text			XPTextField;
		public Text			LPTextField;

		private static int RewardCoins {get;set;}
		private static int RewardXp { get; set; }
		private static int RewardLp { get; set; }
		public static float ProgressPoints {get;set;}

		/// <summary>
		/// True once the matching PlayerPrefs flag is non-zero; a missing key reads as 0.
		/// </summary>
		private static bool ATutorialTourDone
		{
		    get
		    {
		        if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
	            {
	               return false;
	            }
	            
	            return true;
		    }
		}
		
		private static bool BTutorialTourDone
		{
		    get
		    {
		        if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
	            {
	               return false;
	            }
	            
	            return true;
		    }
		}
		
		private static bool CTutorialTourDone
		{
		    get
		    {
		        if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
	            {
	               return false;
	            }
	            
	            return true;
		    }
		}
		
		/// <summary>
		/// True as soon as any of the first NumOfTracks tracks has a PlayerTier.
		/// </summary>
		private static bool TourStarted
		{
			get
			{
				var tourStarted = false;
				
				for (var i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
				{
					if (OnlineTrackHandler.OnlineTracks[i].PlayerTier != null)
					{
						tourStarted = true;
						break;
					}
				}
				
				return tourStarted;
			}
		}
		
		private static bool TourFinished
		{
			get
			{
				var tourFinished = true;
				
				for (var i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
				{
					// Here a track also counts as done when IsCompleted is true, even without a
					// tier.
					if (OnlineTrackHandler.OnlineTracks[i].PlayerTier == null && OnlineTrackHandler.OnlineTracks[i].IsCompleted != true)
					{
						tourFinished = false;
						break;
					}
				}
				
				return tourFinished;
			}
		}

		void OnEnable()
		{
			SetTourProgress();
		}
			
		void SetTourProgress()
		{
			
			// For example, two tracks at Third and Fourth give 6 + 4 = 10 points, which is below
			// 16, so TierCalculator returns 3.
			ProgressPoints = 0;
		    
			for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
			{
				if (OnlineTrackHandler.OnlineTracks[i].PlayerTier != null)
				{
					switch (OnlineTrackHandler.OnlineTracks[i].PlayerTier)
					{
						case RewardTier.First:
							ProgressPoints = ProgressPoints + TOUR_TIER_POINTS_1;
							break;
						case RewardTier.Second:
							ProgressPoints = ProgressPoints + TOUR_TIER_POINTS_2;
							break;
						case RewardTier.Third:
							ProgressPoints = ProgressPoints + TOUR_TIER_POINTS_3;
							break;
						case RewardTier.Fourth:
							ProgressPoints = ProgressPoints + TOUR_TIER_POINTS_4;
							break;
					}   
				}
			}

			int index = 3;
      
	      index = TierCalculator();
     
      
			// Coins use the combined coin multiplier, while experience and league points use the
			// reward multiplier. Each product is truncated to int.
			RewardCoins = (int)(RaceCentralClient.Config.TourFinishRewardCoins[index] * PlayerProgression.MultiplierData.CoinMultipliersCombined);
			RewardXp = (int)(RaceCentralClient.Config.TourFinishRewardExperiences[index] * PlayerProgression.MultiplierData.RewardMultiplier);
			RewardLp = (int)(RaceCentralClient.Config.TourFinishRewardLeaguePoints[index] * PlayerProgression.MultiplierData.RewardMultiplier);
			CoinTextField.text = RewardCoins.ToString();
	        XPTextField.text = RewardXp.ToString();
	        LPTextField.text = RewardLp.ToString();
		}

		/// <summary>
		/// Reads the static ProgressPoints, so SetTourProgress must have filled it. The loop
		/// compares against 16, then 22, then 28, lowering the index on each pass and stopping at
		/// the first miss. 24 points passes 16 and 22 but not 28, giving 1; below 16 the result
		/// stays 3, and the final 0 entry is never compared.
		/// </summary>
		public static int TierCalculator()
		{
		    int[] tiers = {(int)TOUR_TIER_1_LIMIT, (int)TOUR_TIER_2_LIMIT, (int) TOUR_TIER_3_LIMIT, 0};
        
        var index = 3;

		    for (int i = tiers.Length-1; i > -1; i--)
		    {
		        var next = i - 1;
		        if (next > -1)
		        {
		            if (ProgressPoints >= tiers[next])
		            {
		                index = next;
		            }
		            else
		            {
		                break;
		            }
		        }
		    }

		    return index;
		}
		
		public void OnLeaveTourButtonClicked()
        {
            // Leaving from here charges no league points, and the popup's callback is
            // DiscardAndRefresh itself.
            PopupManager.ShowConfirmation(string.Empty, "Forfeit your bonus rewards and leave the current tour?", PopupType.Question, DiscardAndRefresh);
        }
	
		private void DiscardAndRefresh()
		{
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Tour, 2);

			// LateLoad is invoked by name after 2 seconds and needs PlayerProgression.ActiveTour
			// to still be set at that point.
			Invoke("LateLoad", 2);
		}
			
		private void LateLoad()
		{
            RaceCentralClient.TourApi.LeaveTour(PlayerProgression.ActiveTour.MapIds, LeaveTourCallback);
		}

		private void LeaveTourCallback(Result<List<String>> result)
		{
			// Success and failure are handled the same way: the transition is released and the
			// tour tracks reload.
			if (result.Success)
			{
				
			}
			
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
			
            UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().GetTracks();
		}
	}
}
