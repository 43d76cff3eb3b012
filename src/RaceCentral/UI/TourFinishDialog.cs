/*
 * Computes the reward for finishing a tour and carries out the finish or leave step. OnEnable sums
 * points from each online track's PlayerTier, maps the total to a reward index through
 * TierPointCalculator, and fills the static reward values and text fields. Finishing turns those
 * values into TourReward, updates quests, tutorial flags and the backup, and closes the dialog;
 * after a 2 second transition it posts the tour scores, and PostTourDataCallback grants the
 * reward. Leaving charges the league point price first and, after the same delay, asks the server
 * to leave the tour.
 */
using System;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;

namespace RaceCentral.UI
{
    public class TourFinishDialog : BaseMenuDialog
	{
		private const float TOUR_TIER_MAX_POINTS	= 30.0f; 
		private const float TOUR_TIER_1_LIMIT 		= 28.0f; 
		private const float TOUR_TIER_2_LIMIT		= 22.0f; 
		private const float TOUR_TIER_3_LIMIT		= 16.0f; 
		/// <summary>
		/// Points added per track for each RewardTier the player holds on it.
		/// </summary>
		private const int 	TOUR_TIER_POINTS_1		= 10;  
		private const int 	TOUR_TIER_POINTS_2		= 8;  
		private const int 	TOUR_TIER_POINTS_3		= 6;  
		private const int 	TOUR_TIER_POINTS_4		= 4;  
		[Header("Buttons")] 
		public GameObject FinishTourButton;
		[Header("Value Fields")]
		public Text			CoinTextField;
		public Text			XPTextField;
		public Text			LPTextField;
        [Header("Images")] 
        public Sprite[] TierTrophySprites;
        public Image TierImage;
        
        /// <summary>
        /// These values are static, so they survive between dialog instances. They are zeroed as
        /// soon as a finish or a leave consumes them.
        /// </summary>
        private static int	RewardCoins {get;set;}
		private static int	RewardXp { get; set; }
		private static int	RewardLp { get; set; }
		public static float ProgressPoints {get;set;}
        private StatsTransaction TourReward;
        /// <summary>
        /// Reward tier index from the last SetTourProgress, passed to the TourFinish quest check.
        /// It starts at 3.
        /// </summary>
        private int CurrentTier = 3;


        void OnEnable()
        {
         	// The tutorial check runs before the rewards are computed, and both read the same
         	// online track list.
         	CheckTutorial();
            SetTourProgress();
        }

        void OnDisable()
        {
            // Closing the dialog animates the finish button on the career tour tab.
            UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().AnimateTourFinishButton();
        }
        
        private void CheckTutorial()
        {
            // The tour progress tutorial starts only while its done counter is 0 and every track
            // has a tier.
            if (TutorialManager.instance != null && TutorialManager.TourProgressDone == 0 && TourFinished)
                TutorialManager.instance.StartSingleTutorial(TutorialManager.SingleTutorialStages.TourProgress);
				
        }
        
        /// <summary>
        /// True when each of the first NumOfTracks online tracks has a PlayerTier; with no tracks
        /// it stays true.
        /// </summary>
        private static bool TourFinished
        {
            get
            {
                var tourFinished = true;
                
                for (var i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    if (OnlineTrackHandler.OnlineTracks[i].PlayerTier == null)
                    {
                        tourFinished = false;
                        break;
                    }
                }
                
                return tourFinished;
            }
        }

        private void SetTourProgress()
        {
            // The total is reset on each call, so it reflects only the current track tiers. For
            // example, tracks at First, Second and Fourth give 10 + 8 + 4 = 22 points.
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

            // The thresholds depend on the total track count and are tested from tiers[3] down to
            // tiers[0]; the first one reached sets the index. Below tiers[0] the index stays 3 and
            // CurrentTier keeps its previous value.
            int[] tiers = Bellaria.Utilities.TierPointCalculator(OnlineTrackHandler.OnlineTracks.Count);
            
            if (ProgressPoints >= tiers[3])
            {
                index = 0;
                CurrentTier = 0;
            }
            else if (ProgressPoints >= tiers[2])
            {
                index = 1;
                CurrentTier = 1;
            }
            else if (ProgressPoints >= tiers[1])
            {
                index = 2;
                CurrentTier = 2;
            }
            else if (ProgressPoints >= tiers[0])
            {
                index = 3;
                CurrentTier = 3;
            }
                 
            // The index picks the same slot in each config reward array and in TierTrophySprites.
            // Only coins are scaled, by the combined coin multiplier, and the cast truncates: 333
            // coins at 1.5 show 499.
            RewardCoins = (int) (RaceCentralClient.Config.TourFinishRewardCoins[index] * PlayerProgression.MultiplierData.CoinMultipliersCombined);
            TierImage.sprite = TierTrophySprites[index];
            RewardXp = RaceCentralClient.Config.TourFinishRewardExperiences [index];
            RewardLp = RaceCentralClient.Config.TourFinishRewardLeaguePoints [index];
            CoinTextField.text = RewardCoins.ToString();
            XPTextField.text = RewardXp.ToString();
            LPTextField.text = RewardLp.ToString();
        }

        public void OnFinishTourButtonClicked()
        {
            // The transaction is captured before the static values are zeroed, so a second press
            // builds an empty reward.
            var transactionsCareer = new StatsTransaction(RewardCoins, 0, RewardXp, RewardLp);
            TourReward = transactionsCareer;
            RewardCoins = 0;
            RewardLp = 0;
            RewardXp = 0;
            
            QuestManager.instance.Checker.QuestCheck(Enums.QuestType.TourFinish, CurrentTier);
            
			// Each finish sets only the first unset of the three tutorial tour flags, and only the
			// first flag also triggers the tutorial quest. After three finishes all three are set.
			if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
			{
				QuestManager.instance.Checker.TutorialQuestCheck(Enums.TutorialQuestType.TourFinish);
				PlayerPrefs.SetInt("KEY_A_TUTORIAL_TOUR_DONE", 1);
			}
			else if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
			{
				PlayerPrefs.SetInt("KEY_B_TUTORIAL_TOUR_DONE", 1);
			}
			else if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
			{
				PlayerPrefs.SetInt("KEY_C_TUTORIAL_TOUR_DONE", 1);
			}
			// Backs up from the last tutorial tour on (Backup waits for its flag).
			BackupManager.Backup();
			
            UIManager.instance.GetMenu<CareerMenu>().CloseTourFinishDialog();
            
            UploadAndRefresh();
        }

		private void UploadAndRefresh()
		{
            // Invoke finds LateLoad by its name string after 2 seconds, so renaming that method
            // breaks the call without a compile error.
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Tour, 2);

			Invoke("LateLoad", 2);
		}
			
		private void LateLoad()
		{
            // Posts scores for every map Id of the active tour, so PlayerProgression.ActiveTour
            // must still be set when the delay ends.
            RaceCentralClient.TourApi.PostTourScores(PlayerProgression.ActiveTour.MapIds, PostTourDataCallback);
		}
		
		private void DiscardAndRefresh()
		{
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Tour, 2);

			// Uses the same delayed pattern as UploadAndRefresh and calls LateLeave by name.
			Invoke("LateLeave", 2);
		}
			
		private void LateLeave()
		{
            RaceCentralClient.TourApi.LeaveTour(PlayerProgression.ActiveTour.MapIds, LeaveTourCallback);
		}

		private void LeaveTourCallback(Result<List<String>> result)
		{
			if (!result.Success)
			{
				// The tour stays active on the server, so the leave price taken earlier is given back.
				PlayerProgression.UpdateStats(new StatsTransaction(0, 0, 0, RaceCentralClient.Config.TourLeavePriceLeaguePoints), StatsChangeType.GainedReward, Item.Default);
			}
			if (result.Success)
			{
				
			}
			
            // Whatever the result, the transition is released and the tour tab reloads its tracks.
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
			
            UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().GetTracks();
		}
        
        private void PostTourDataCallback(Result<String> result)
        {
            if (result.Success)
            {
                // The reward is granted only if the post succeeds; on failure the active tour is
                // kept, so the tour can be finished again.
                PlayerProgression.UpdateStats(TourReward, StatsChangeType.GainedReward, Item.Default);
                TourReward = null;
                PlayerProgression.ActiveTour = null;
                DataUtils.SaveCareerData();
            
                UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().GetTracks();
                UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
            }
            else
            {
                // TourReward is cleared here as well, so a failed post grants nothing from this
                // press. Opening the dialog again recomputes the rewards in SetTourProgress.
                TourReward = null;
                DataUtils.SaveCareerData();
            
                UIManager.instance.GetMenu<CareerMenu>().GetTab<CareerTourTab>().GetTracks();
                UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
            }
        }

        public void OnLeaveTourButtonClicked()
        {
            // The localized message is formatted with the league point leave price, and
            // OnLeaveTourPopupCallback is the popup's callback.
            PopupManager.ShowConfirmation(string.Empty, BellariaLanguageManager.GetText("UI.TourProgressDialog.Leave", RaceCentralClient.Config.TourLeavePriceLeaguePoints), PopupType.Question, OnLeaveTourPopupCallback);
        }

        private void OnLeaveTourPopupCallback()
        {
            RewardCoins = 0;
            RewardLp = 0;
            RewardXp = 0;
            
            // The leave price is taken right away as a negative league point change, before the
            // server is asked; LeaveTourCallback gives it back if the leave fails.
            var transactionsCareer = new StatsTransaction(0, 0, 0, - RaceCentralClient.Config.TourLeavePriceLeaguePoints);
            PlayerProgression.UpdateStats(transactionsCareer, StatsChangeType.GainedReward, Item.Default);
            UIManager.instance.GetMenu<CareerMenu>().CloseTourFinishDialog();
            DiscardAndRefresh();
        }
    }
}
