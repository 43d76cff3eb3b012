/*
 * Shows progress through the tour's online tracks. On enable it walks every track, sets each
 * track's race marker and its trophy marker for the tier reached, and adds up tier points into a
 * shared static total. It then tweens a progress bar toward that total as a share of 30 points.
 * Every frame, Update counts the percentage text up to the matching value until it is reached.
 */
using DG.Tweening;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class TourProgressPanel : MonoBehaviour
    {
        /// <summary>
        /// A tier is worth 10, 8, 6 or 4 points, from first to fourth, and 30 points counts as 100
        /// percent. Example: a first and a second tier give 18 points, so 0.6, which is 60 percent
        /// and a bar 71.4 units wide out of 119.
        /// </summary>
        private const float TOUR_TIER_MAX_POINTS = 30.0f;
        private const int TOUR_TIER_POINTS_1 = 10;
        private const int TOUR_TIER_POINTS_2 = 8;
        private const int TOUR_TIER_POINTS_3 = 6;
        private const int TOUR_TIER_POINTS_4 = 4;

        /// <summary>
        /// Static, so every instance shares it. SetTourProgress resets it to zero before adding up
        /// the points again.
        /// </summary>
        static float ProgressPoints { get; set; }

        [Header("Progress Elements")]
        public Sprite SelectedRaceMarker;
        public Image[] RaceMarkers;
        public Image[] TierMarkers;
        public Sprite[] TierTrophieSprites;
        public Image ProgressBar;
        public Text ProgressBarText;

        /// <summary>
        /// Grows by 0.75 per second while updates are on, and it is the Lerp factor for the
        /// percentage text.
        /// </summary>
        float barTextTimer = 0.0f;
        int targetTotal = 0;
        int updatedTotal = 0;
        bool updateRewards = false;

        /// <summary>
        /// The bar's width at 100 percent, in layout units.
        /// </summary>
        float progressBarWidth = 119.0f;


        void OnEnable()
        {
            SetTourProgress();
        }

        /// <summary>
        /// Expects RaceMarkers and TierMarkers to hold at least NumOfTracks entries, since both are
        /// indexed directly. The points are fully totalled before StartUpdates, because the bar
        /// reads that total.
        /// </summary>
        public void SetTourProgress()
        {
            ProgressPoints = 0;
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

                // Animate to just beaten race
                if (OnlineTrackHandler.OnlineTracks[i].MapData.Id == GameManager.CurrentTrackId)
                {
                    // Pulses the trophy marker of the track whose Id matches
                    // GameManager.CurrentTrackId.
                    TierMarkers[i].rectTransform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.7f, 3, 0.6f);
                }

            }

            StartUpdates();
        }

        void StartUpdates()
        {
            updateRewards = true;
            UpdateProgressBar();
        }

        /// <summary>
        /// Snaps the bar to zero width, then tweens it to its width over 1.5 seconds. Lerp caps the
        /// width at full, but targetTotal is not capped: 40 points would fill the bar while the
        /// text target becomes 133.
        /// </summary>
        void UpdateProgressBar()
        {
            float width = 0.0f;

            float value = ProgressPoints / TOUR_TIER_MAX_POINTS;
            float height = ProgressBar.GetComponent<RectTransform>().rect.height;
            ProgressBar.rectTransform.sizeDelta = new Vector2(0, height);
            width = Mathf.Lerp(0, progressBarWidth, value);

            targetTotal = Mathf.FloorToInt(value * 100);
            ProgressBar.rectTransform.DOSizeDelta(new Vector2(width, height), 1.5f);
        }

        void AddProgressPoints(int points)
        {
            ProgressPoints += points;
        }

        /// <summary>
        /// A null tier adds nothing. For a valid tier, the index check guards only the sprite, so
        /// points are still added when trackIndex is past the end of TierMarkers.
        /// </summary>
        void SetTierMarkers(RewardTier? tier, int trackIndex)
        {
            if (tier.HasValue)
            {
                switch (tier.Value)
                {
                    case RewardTier.First:
                        if (TierMarkers.Length > trackIndex)
                        {
                            TierMarkers[trackIndex].sprite = TierTrophieSprites[0];
                        }
                        else
                        {
                            Debug.LogError("SetTierMarker Error!:" + trackIndex);
                        }
                        AddProgressPoints(TOUR_TIER_POINTS_1);
                        break;
                    case RewardTier.Second:
                        if (TierMarkers.Length > trackIndex)
                        {
                            TierMarkers[trackIndex].sprite = TierTrophieSprites[1];
                        }
                        else
                        {
                            Debug.LogError("SetTierMarker Error!:" + trackIndex);
                        }
                        AddProgressPoints(TOUR_TIER_POINTS_2);
                        break;
                    case RewardTier.Third:
                        if (TierMarkers.Length > trackIndex)
                        {
                            TierMarkers[trackIndex].sprite = TierTrophieSprites[2];
                        }
                        else
                        {
                            Debug.LogError("SetTierMarker Error!:" + trackIndex);
                        }
                        AddProgressPoints(TOUR_TIER_POINTS_3);
                        break;
                    case RewardTier.Fourth:
                        if (TierMarkers.Length > trackIndex)
                        {
                            TierMarkers[trackIndex].sprite = TierTrophieSprites[3];
                        }
                        else
                        {
                            Debug.LogError("SetTierMarker Error!:" + trackIndex);
                        }
                        AddProgressPoints(TOUR_TIER_POINTS_4);
                        break;
                }
            }
        }

        void UpdateRewardTextFields()
        {
            barTextTimer += Time.deltaTime * 0.75f;
            // With the timer rising 0.75 per second, Lerp reaches the target after about 1.33
            // seconds and then clamps. A target of 0 stops the count on the first frame, showing
            // "0%".
            updatedTotal = (int)Mathf.Lerp(0, targetTotal, barTextTimer);
            ProgressBarText.text = updatedTotal.ToString() + "%";

            if (updatedTotal >= targetTotal)
            {
                targetTotal = 0;
                updateRewards = false;
            }
        }

        void Update()
        {
            // The percentage text counts up only between StartUpdates and the moment the target is
            // reached.
            if (updateRewards) { UpdateRewardTextFields(); }

        }
    }
}
