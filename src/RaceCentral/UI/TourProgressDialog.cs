/*
 * Shows the player's tour progress and lets them claim the finish reward or leave the tour. When
 * the dialog is enabled, it reads each track's PlayerTier from OnlineTrackHandler and shows a
 * trophy marker per track. It adds tier points into the static ProgressPoints and uses that sum to
 * pick a reward row from the RaceCentralClient.Config arrays. The progress bar width is tweened
 * with DOTween, while Update counts the coin, XP and LP texts up from zero. The static Reward
 * properties carry the chosen reward from SetTourTierValues to the finish handler, which grants
 * it, marks the next tutorial-tour flag and runs a two-phase transition that posts the tour
 * scores.
 */
using System;
using DG.Tweening;
using Bellaria.Azure;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Bellaria;



namespace RaceCentral.UI
{
    public class TourProgressDialog : BaseDialog
    {
        /// <summary>
        /// Denominator of the progress percentage. For example, 24 points gives 24 / 30 = 0.8,
        /// which is 80% and 79.2 of the 99-unit bar width.
        /// </summary>
        private const float TOUR_TIER_MAX_POINTS = 30.0f;
        /// <summary>
        /// Points added per track for a First, Second, Third or Fourth tier, in that order.
        /// </summary>
        private const int TOUR_TIER_POINTS_1 = 10;
        private const int TOUR_TIER_POINTS_2 = 8;
        private const int TOUR_TIER_POINTS_3 = 6;
        private const int TOUR_TIER_POINTS_4 = 4;
        /// <summary>
        /// Indices into both trophy sprite arrays. The reward config arrays are read with the same
        /// 0 to 3 order in SetTourTierValues.
        /// </summary>
        private const int TOUR_TIER_SPRITE_GOLD = 0;
        private const int TOUR_TIER_SPRITE_SILVER = 1;
        private const int TOUR_TIER_SPRITE_BRONZE = 2;
        private const int TOUR_TIER_SPRITE_WOOD = 3;

        [Header("Buttons")]
        public GameObject LeaveTourButton;
        public GameObject FinishTourButton;

        [Header("Progress Elements")]
        public Image CurrentRewardTier;
        public Image ProgressBar;
        public Image[] RaceMarkers;
        public Image[] TierMarkers;
        public Sprite[] TierTrophiesSprites;
        public Sprite[] CurrentTierTrophiesSprites;
        public Text ProgressBarText;
        public Text CoinTextField;
        public Text XPTextField;
        public Text LPTextField;

        /// <summary>
        /// Bar width at 100% progress; the tween lerps between zero and this value.
        /// </summary>
        private float progressBarWidth = 99f;

        /// <summary>
        /// While true, Update advances the reward count-up. It is set by StartUpdates and cleared
        /// when coinTimer reaches 1.
        /// </summary>
        private bool updateRewards;
        private int targetCoins;
        private int targetXP;
        private int targetLP;
        private int targetTotal;
        private float coinTimer;
        private float lpTimer;
        private float xpTimer;

        private int updatedTotal;
        private int updatedCoins;
        private int updatedLp;
        private int updatedXp;

        /// <summary>
        /// Static, so the reward picked when the dialog last computed progress stays available to
        /// the button handlers. Both handlers zero these values.
        /// </summary>
        private static int RewardCoins { get; set; }
        private static int RewardXp { get; set; }
        private static int RewardLp { get; set; }
        public static float ProgressPoints { get; set; }

        #region OPEN CLOSE LOGIC

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so a flag that was never written reads
        /// as not done.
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
        /// True as soon as any of the first NumOfTracks tracks has a PlayerTier; the loop breaks on
        /// that first hit.
        /// </summary>
        private static bool TourStarted
        {
            get
            {
                var started = false;
                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    if (!OnlineTrackHandler.OnlineTracks[i].PlayerTier.HasValue) continue;
                    else
                        started = true;
                    break;
                }
                return started;
            }
        }

        /// <summary>
        /// A track counts as done if it has a tier or IsCompleted is set. With zero tracks the loop
        /// never runs and the result stays true.
        /// </summary>
        private static bool TourFinished
        {
            get
            {
                var finished = true;
                Debug.Log("How many tracks?: " + OnlineTrackHandler.NumOfTracks);
                Debug.Log("Online track array count: " + OnlineTrackHandler.OnlineTracks.Count);
                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {

                    if (!OnlineTrackHandler.OnlineTracks[i].PlayerTier.HasValue && !OnlineTrackHandler.OnlineTracks[i].IsCompleted)
                    {
                        finished = false;
                        break;
                    }
                    continue;
                }
                return finished;
            }
        }

        #endregion

        #region OPEN LOGIC

        /// <summary>
        /// CheckTutorial runs before SetTourProgress, so the tutorial can start before the markers
        /// and rewards are filled in.
        /// </summary>
        private void OnEnable()
        {
            CheckTutorial();
            SetTourProgress();
        }


        /// <summary>
        /// Both buttons are hidden first, then at most one is shown. A finished tour shows Finish
        /// even while tutorial tours remain. An unfinished tour shows nothing until all three
        /// tutorial flags are set, and then it shows Leave.
        /// </summary>
        public void SetButtons()
        {
            FinishTourButton.SetActive(false);
            LeaveTourButton.SetActive(false);

            if (TourFinished)
            {
                FinishTourButton.SetActive(true);
                LeaveTourButton.SetActive(false);
            }
            else if (!ATutorialTourDone || !BTutorialTourDone || !CTutorialTourDone)
            {
                FinishTourButton.SetActive(false);
                LeaveTourButton.SetActive(false);
            }
            else
            {
                LeaveTourButton.SetActive(true);
                FinishTourButton.SetActive(false);
            }

        }

        /// <summary>
        /// When the TourProgress tutorial starts, SetButtons is skipped, so neither button's active
        /// state is changed here. Without a TutorialManager instance, the buttons are always set
        /// directly.
        /// </summary>
        private void CheckTutorial()
        {
            if (TutorialManager.instance != null)
            {

                if (TutorialManager.TourProgressDone == 0 && !ATutorialTourDone && TourFinished)
                {
                    TutorialManager.instance.StartSingleTutorial(TutorialManager.SingleTutorialStages.TourProgress);
                }
                else
                {
                   SetButtons();
                }
            }
            else
            {
               SetButtons();
            }
        }

        #endregion

        /// <summary>
        /// ProgressPoints is reset first because SetTierMarkers only adds to it; without the reset,
        /// reopening the dialog would double the total. RaceMarkers and TierMarkers need at least
        /// NumOfTracks entries.
        /// </summary>
        public void SetTourProgress()
        {
            ProgressPoints = 0;

            if (TourStarted)
            {
                // All race markers are hidden first, so only the first NumOfTracks are shown again
                // below.
                for (int i = 0; i < RaceMarkers.Length; i++)
                {
                    RaceMarkers[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    RaceMarkers[i].gameObject.SetActive(true);
                    if (OnlineTrackHandler.OnlineTracks[i].PlayerTier.HasValue)
                    {
                        SetTierMarkers(OnlineTrackHandler.OnlineTracks[i].PlayerTier, i);
                        TierMarkers[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        TierMarkers[i].gameObject.SetActive(false);
                    }
                }

                SetTourTierValues();
            }
            else
            {
                SetEmptyProgressValues();
            }
        }

        /// <summary>
        /// A null tier returns without adding points. A value outside the four cases leaves the
        /// sprite and the points unchanged.
        /// </summary>
        private void SetTierMarkers(RewardTier? tier, int trackIndex)
        {
            if (tier == null) return;

            switch (tier)
            {
                case RewardTier.First:
                    TierMarkers[trackIndex].sprite = TierTrophiesSprites[TOUR_TIER_SPRITE_GOLD];
                    AddProgressPoints(TOUR_TIER_POINTS_1);
                    break;
                case RewardTier.Second:
                    TierMarkers[trackIndex].sprite = TierTrophiesSprites[TOUR_TIER_SPRITE_SILVER];
                    AddProgressPoints(TOUR_TIER_POINTS_2);
                    break;
                case RewardTier.Third:
                    TierMarkers[trackIndex].sprite = TierTrophiesSprites[TOUR_TIER_SPRITE_BRONZE];
                    AddProgressPoints(TOUR_TIER_POINTS_3);
                    break;
                case RewardTier.Fourth:
                    TierMarkers[trackIndex].sprite = TierTrophiesSprites[TOUR_TIER_SPRITE_WOOD];
                    AddProgressPoints(TOUR_TIER_POINTS_4);
                    break;
            }
        }


        private void AddProgressPoints(int points)
        {
            ProgressPoints += points;
        }

        /// <summary>
        /// Empty state for a tour with no tiers yet: the bar is at zero width, the tier icon is
        /// hidden, the reward fields show "-" and the percentage is blank.
        /// </summary>
        private void SetEmptyProgressValues()
        {
            for (int i = 0; i < RaceMarkers.Length; i++)
            {
                RaceMarkers[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
            {
                RaceMarkers[i].gameObject.SetActive(true);
                TierMarkers[i].gameObject.SetActive(false);
                // The tier marker is hidden but pre-set to the wood sprite.
                TierMarkers[i].sprite = TierTrophiesSprites[TOUR_TIER_SPRITE_WOOD];
            }

            ProgressBar.rectTransform.sizeDelta = new Vector2(0, ProgressBar.rectTransform.rect.height);
            CurrentRewardTier.gameObject.SetActive(false);

            CoinTextField.text = "-";
            XPTextField.text = "-";
            LPTextField.text = "-";
            ProgressBarText.text = string.Empty;
        }

        /// <summary>
        /// The same values go to the statics, which the Finish button grants, and to the targets,
        /// which are animated and then zeroed after the count-up.
        /// </summary>
        private void SetRewardValues(int coins, int xp, int lp)
        {
            RewardCoins = coins;
            RewardXp = xp;
            RewardLp = lp;

            targetCoins = coins;
            targetXP = xp;
            targetLP = lp;

        }

        /// <summary>
        /// Bands are 28 and up for gold, 22 to under 28 for silver, 16 to under 22 for bronze, and
        /// above 0 to under 16 for wood. For example, First + Second + Fourth = 10 + 8 + 4 = 22,
        /// which picks silver and reward row 1. At exactly 0 points no branch runs, and the sprite
        /// and reward values stay as they were.
        /// </summary>
        private void SetTourTierValues()
        {
            if (ProgressPoints >= 28f)
            {             
                CurrentRewardTier.sprite = CurrentTierTrophiesSprites[TOUR_TIER_SPRITE_GOLD];
                SetRewardValues(RaceCentralClient.Config.TourFinishRewardCoins[0],
                RaceCentralClient.Config.TourFinishRewardExperiences[0],
                RaceCentralClient.Config.TourFinishRewardLeaguePoints[0]);
            }
            else if (ProgressPoints >= 22f && ProgressPoints < 28)
            {
                CurrentRewardTier.sprite = CurrentTierTrophiesSprites[TOUR_TIER_SPRITE_SILVER];
                SetRewardValues(RaceCentralClient.Config.TourFinishRewardCoins[1],
                    RaceCentralClient.Config.TourFinishRewardExperiences[1],
                    RaceCentralClient.Config.TourFinishRewardLeaguePoints[1]);
            }
            else if (ProgressPoints >= 16f && ProgressPoints < 22f)
            {
                CurrentRewardTier.sprite = CurrentTierTrophiesSprites[TOUR_TIER_SPRITE_BRONZE];
                SetRewardValues(RaceCentralClient.Config.TourFinishRewardCoins[2],
                    RaceCentralClient.Config.TourFinishRewardExperiences[2],
                    RaceCentralClient.Config.TourFinishRewardLeaguePoints[2]);
            }
            else if (ProgressPoints > 0f && ProgressPoints < 16f)
            {
               CurrentRewardTier.sprite = CurrentTierTrophiesSprites[TOUR_TIER_SPRITE_WOOD];
                SetRewardValues(RaceCentralClient.Config.TourFinishRewardCoins[3],
                    RaceCentralClient.Config.TourFinishRewardExperiences[3],
                    RaceCentralClient.Config.TourFinishRewardLeaguePoints[3]);
            }

            StartUpdates();
        }

        /// <summary>
        /// The tier icon is made visible first, then the bar tween starts, and the text count-up
        /// runs from the next Update.
        /// </summary>
        private void StartUpdates()
        {
            if (!CurrentRewardTier.gameObject.activeSelf)
            {
                CurrentRewardTier.gameObject.SetActive(true);
            }

            UpdateProgressBar();
            updateRewards = true;
        }




        /// <summary>
        /// The bar is snapped to zero width, then tweened to its goal over 1.8 seconds. For
        /// example, 22 points gives 22 / 30 = 0.733, a goal width of 72.6 and targetTotal =
        /// floor(73.3) = 73.
        /// </summary>
        private void UpdateProgressBar()
        {   
            float widthGoal = 0;
            var progressPct = ProgressPoints / TOUR_TIER_MAX_POINTS;
            var height = ProgressBar.GetComponent<RectTransform>().rect.height;
            ProgressBar.rectTransform.sizeDelta = new Vector2(0, height);

            widthGoal = Mathf.Lerp(0, progressBarWidth, progressPct);
            targetTotal = Mathf.FloorToInt((progressPct * 100));

            ProgressBar.rectTransform.DOSizeDelta(new Vector2(widthGoal, height), 1.8f, false);

        }

        /// <summary>
        /// All four displayed values are lerped on coinTimer, which grows 0.6 per second, so the
        /// count-up takes about 1.67 seconds. Mathf.Lerp clamps its t, so the last frame shows the
        /// exact targets. For example, 500 coins at coinTimer 0.5 shows 250.
        /// </summary>
        private void UpdateRewardTextFields()
        {
            coinTimer += (Time.deltaTime) * 0.6f;
            lpTimer += (Time.deltaTime) * 1.5f;
            xpTimer += (Time.deltaTime) * 1.5f;

            updatedTotal = (int)Mathf.Lerp(0, targetTotal, coinTimer);

            updatedCoins = (int)Mathf.Lerp(0, targetCoins, coinTimer);
            updatedXp = (int)Mathf.Lerp(0, targetXP, coinTimer);
            updatedLp = (int)Mathf.Lerp(0, targetLP, coinTimer);

            CoinTextField.text = updatedCoins.ToString();
            XPTextField.text = updatedXp.ToString();
            LPTextField.text = updatedLp.ToString();
            ProgressBarText.text = updatedTotal.ToString() + "%";

            // Once finished, the timer and the targets are reset so the next StartUpdates counts
            // up from zero again. The static reward values are kept for claiming.
            if (coinTimer >= 1f)
            {
                updateRewards = false;
                coinTimer = 0;
                targetCoins = 0;
                targetXP = 0;
                targetLP = 0;
                targetTotal = 0;
            }
        }

        private void Update()
        {
            if (updateRewards)
            {
                UpdateRewardTextFields();
            }
        }



        #region BUTTON LOGIC

        // Want to quit after claiming the rewards?
        public void OnFinishTourButtonClicked()
        {
            // The pending reward is granted, then zeroed, so another click grants nothing until
            // SetTourTierValues runs again.
            var change = new StatsTransaction(RewardCoins, 0, RewardXp, RewardLp);
            PlayerProgression.UpdateStats(change, StatsChangeType.GainedReward);
            RewardCoins = 0;
            RewardLp = 0;
            RewardXp = 0;

            //Refresh highscores on tracks
            GameManager.instance.ResetHighscoreList();

            // Only the first unset flag, in A, B, C order, is set, so each finished tour advances
            // the tutorial by one step. Once all three are set, nothing changes here.
            if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
            {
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


            UIDialogManager.instance.CloseTourProgress();
            UploadAndRefresh();
        }



        /// <summary>
        /// Opens a transition that closes after two PhaseReady calls and no sooner than its
        /// 4-second lock. Invoke finds LateLoad by name, so the string must match the method name.
        /// </summary>
        private void UploadAndRefresh()
        {
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Tour, 2, 4);
            Invoke("LateLoad", 2);
        }

        private void LateLoad()
        {
            RaceCentralClient.TourApi.PostTourScores(PlayerProgression.ActiveTour.MapIds, PostTourDataCallback);
        }

        // For discarding the progress and refresh
        private void DiscardAndRefresh()
        {
            // Two phases and no time lock; LateLeave is invoked by name after two seconds.
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Tour, 2);
            Invoke("LateLeave", 2);
        }

        private void LateLeave()
        {
            RaceCentralClient.TourApi.LeaveTour(PlayerProgression.ActiveTour.MapIds, LeaveTourCallback);
        }

        /// <summary>
        /// PhaseReady is called whatever the result, so a failed request still advances the
        /// transition.
        /// </summary>
        private void LeaveTourCallback(Result<List<string>> result)
        {
            if (result.Success)
            {
                //Discarded Progress
            }
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();

        }

        private void PostTourDataCallback(Result<string> result)
        {
            if (result.Success)
            {
                //Upload successful
            }
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();

        }

        // User wants to leave the tour?	
        public void OnLeaveTourButtonClicked()
        {
            // The localized question is formatted with the configured league-point price of
            // leaving. OnLeaveTourPopupCallback is the callback passed to the popup.
            PopupManager.ShowConfirmation(
                string.Empty,
                BellariaLanguageManager.GetText(
                    "UI.TourProgressDialog.Leave",
                    RaceCentralClient.Config.TourLeavePriceLeaguePoints),
                PopupType.Question,
                OnLeaveTourPopupCallback);
        }

        /// <summary>
        /// Clears any pending reward so it cannot be claimed later, then charges the leave price as
        /// a negative league-point change. After that, the same highscore reset, dialog close and
        /// two-phase transition as finishing are used.
        /// </summary>
        private void OnLeaveTourPopupCallback()
        {
            RewardCoins = 0;
            RewardLp = 0;
            RewardXp = 0;
            var change = new StatsTransaction(0, 0, 0, -RaceCentralClient.Config.TourLeavePriceLeaguePoints);
            PlayerProgression.UpdateStats(change, StatsChangeType.GainedReward);

            GameManager.instance.ResetHighscoreList();
            UIDialogManager.instance.CloseTourProgress();
            DiscardAndRefresh();
        }

        #endregion
    }
}
