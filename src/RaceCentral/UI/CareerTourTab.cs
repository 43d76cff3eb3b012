/*
 * Runs the tour tab of the career menu. It places one map marker per online track and one marker
 * for the first boss the player has not beaten, plus a vertical progress bar fed by points earned
 * per track tier. The first OnEnable builds the markers and the bar; later ones only reshow and
 * re-animate them, until DeinitalizeAndClear forces a rebuild. Tracks come from GetTracks, which
 * loads tutorial tours A, B and C in turn while their PlayerPrefs flags are 0 and afterwards asks
 * the server for a random set; both paths end in InitializeTourProgress. ProgressPoints is static
 * and is compared with UIValueCache so the bar can animate from the last shown value.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Events;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using Bellaria.Extensions;

namespace RaceCentral.UI
{
    public class CareerTourTab : CareerBaseTab
    {
        public Sprite PremiumSprite;
        public Sprite PremiumSpritePressed;
        /// <summary>
        /// False until the first OnEnable builds the markers; DeinitalizeAndClear sets it back so
        /// the next OnEnable rebuilds them.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Tour Progress Elements
        /// </summary>
        
        private const int TOUR_TIER_POINTS_1 = 10;
        /// <summary>
        /// Points per track by tier are First 10, Second 8, Third 6 and Fourth 4; a track with no
        /// tier adds nothing.
        /// </summary>
        private const int TOUR_TIER_POINTS_2 = 8;
        private const int TOUR_TIER_POINTS_3 = 6;
        private const int TOUR_TIER_POINTS_4 = 4;

        /// <summary>
        /// Race Markers Elements
        /// </summary>
        [Header("Race Markers Elements")]
        public GameObject RaceMarkerPrefab;
        /// <summary>
        /// There must be at least as many positions as OnlineTrackHandler.NumOfTracks, since marker
        /// i reads position i after shuffling.
        /// </summary>
        public RectTransform[] AllMapMarkerPositions;

        /// <summary>
        /// Map Elements
        /// </summary>
        [Header("Map Elements")]
        public Transform MapPanel;

        /// <summary>
        /// Progress Elements
        /// </summary>
        [Header("Tour Progress Elements")]
        public float ProgressBarMaxHeight;
        public Sprite[] TierTrophieSprites;
        public GameObject TourFinishButton;
        public GameObject TourInfoButton;
        public float MarkerLayoutGroupSpacing;
        public TourProgressBar TourProgressBar;
        
        
        /// <summary>
        /// Boss Elements
        /// </summary>
        [Header("Boss Elements")]
        public RectTransform[] BossMapMarkerPositions;
        public Sprite BossMarkerSprite;
        /// <summary>
        /// Positions used by the current tour, either freshly shuffled from AllMapMarkerPositions
        /// or read back from the saved tour, so markers keep their places between loads.
        /// </summary>
        private Vector2[] ActiveMapMarkerPositions;

        /// <summary>
        /// Lists
        /// </summary>
        [Header("Marker Lists")]
        private List<MapMarkerItem> ProgressMarkersList = new List<MapMarkerItem>();
        /// <summary>
        /// Holds at most one marker, because CreateBossMarkers stops at the first unbeaten boss.
        /// </summary>
        private List<MapMarkerItem> BossMarkersList = new List<MapMarkerItem>();

        public void Initialize()
        {
            
        }

        private void OnEnable()
        {
            // A track id left over from another mode is cleared, so the trophy highlight in
            // ToggleMapMarkers only applies to an id that was set while already in tour mode.
            if (GameManager.CurrentGameMode != Enums.GameModes.Tour)
            {
                GameManager.CurrentTrackId = string.Empty;
            }
            GameManager.CurrentGameMode = Enums.GameModes.Tour;

            if (!_initialized)
            {
                _initialized = true;
                InitializeTourProgress();
                InitializeBossProgress();
            }
            else
            {
                // Later enables reuse the existing markers and show the stored ProgressPoints
                // without recomputing or animating it.
                ToggleMapMarkers(true);
                ToggleBossMarkers(true);
                SetTierProgressBar(ProgressPoints, false);
            }

            if(TourFinished)
            {
                UIManager.instance.GetMenu<CareerMenu>().OpenTourFinishDialog();

                // Rewinds the finish button's tween to its start.
                TourFinishButton.GetComponent<DOTweenAnimation>().DORewind();
            }
            SetButtons();
            RefreshMapMarkers();
            // Caching the value here lets the next InitializeTourProgress see whether points grew
            // since the tab was last shown.
            UIValueCache.CachedTourProgressPoints = ProgressPoints;
        }

        /// <summary>
        /// Exactly one of the info and finish buttons is visible, chosen by TourFinished.
        /// </summary>
        private void SetButtons()
        {
            if(TourFinished)
            {
                TourInfoButton.SetActive(false);
                TourFinishButton.SetActive(true);
            }
            else
            {
                TourInfoButton.SetActive(true);
                TourFinishButton.SetActive(false);
            }
        }

        private void OnDisable()
        {
            ToggleMapMarkers(false);
            ToggleBossMarkers(false);
        }

        public static float ProgressPoints { get; set; }

        /// <summary>
        /// Sums tier points over all tracks: three tracks with tiers First, Third and none give 10
        /// + 6 + 0 = 16.
        /// </summary>
        private static float GetCurrentProgressPoints
        {
            get
            {
                float _progressPoints = 0;
                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    switch (OnlineTrackHandler.OnlineTracks[i].PlayerTier)
                    {
                        case RewardTier.First:
                            _progressPoints += TOUR_TIER_POINTS_1;
                            break;
                        case RewardTier.Second:
                            _progressPoints += TOUR_TIER_POINTS_2;
                            break;
                        case RewardTier.Third:
                            _progressPoints += TOUR_TIER_POINTS_3;
                            break;
                        case RewardTier.Fourth:
                            _progressPoints += TOUR_TIER_POINTS_4;
                            break;
                        default:
                            break;
                    }
                }
                return _progressPoints;
            }
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so this stays false until the flag is
        /// saved as any non-zero value; the B and C properties below work the same way.
        /// </summary>
        private static bool ATutorialTourDone
        {
            get
            {
                if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
                    return false;
                return true;
            }
        }
        private static bool BTutorialTourDone
        {
            get
            {
                if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
                    return false;
                return true;
            }
        }
        private static bool CTutorialTourDone
        {
            get
            {
                if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// True as soon as any track has a PlayerTier.
        /// </summary>
        private static bool TourStarted
        {
            get
            {
                bool _tourStarted = false;
                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    if (OnlineTrackHandler.OnlineTracks[i].PlayerTier == null)
                        continue;
                    _tourStarted = true;
                    break;
                }
                return _tourStarted;
            }
        }

        /// <summary>
        /// True only when every track exists and has a PlayerTier; with zero tracks the loop never
        /// runs and it returns true.
        /// </summary>
        private static bool TourFinished
        {
            get
            {
                bool _tourFinished = true;
                for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
                {
                    if (OnlineTrackHandler.OnlineTracks[i] == null || OnlineTrackHandler.OnlineTracks[i].PlayerTier == null)
                    {
                        _tourFinished = false;
                        break;
                    }
                }
                return _tourFinished;
            }
        }





        /// <summary>
        /// Progression Methods
        /// </summary>

        #region ProgressionMethods

        #region Methods

        /// <summary>
        /// Initalize outer map markers and tour progression
        /// </summary>
        public void InitializeTourProgress()
        {
            // Old markers are destroyed before rebuilding, so calling this again for a new tour
            // leaves no stale markers. PlayerProgression.ActiveTour must be set, since its
            // positions are read next.
            for (int i = 0; i < MapMarkersList.Count; i++)
            {
                Destroy(MapMarkersList[i].gameObject);
            }
            MapMarkersList.Clear();

            // A tour with no saved positions gets a fresh random layout, which is written back to
            // the tour so later loads reuse it.
            if (PlayerProgression.ActiveTour.TourRaceMarkerPositions == null || PlayerProgression.ActiveTour.TourRaceMarkerPositions.Length == 0)
            {
                global::System.Random rnd = new global::System.Random();
                AllMapMarkerPositions.Shuffle(rnd);
                ActiveMapMarkerPositions = AllMapMarkerPositions.Select(x => x.anchoredPosition).ToArray();
                PlayerProgression.ActiveTour.TourRaceMarkerPositions = ActiveMapMarkerPositions;
            }
            else
            {
                ActiveMapMarkerPositions = PlayerProgression.ActiveTour.TourRaceMarkerPositions;
            }

            CreateMapMarkers();
            // UpdateMarkers indexes MapMarkersList by track, so it has to run after
            // CreateMapMarkers.
            UpdateMarkers();
            ToggleMapMarkers(true);
            ProgressPoints = GetCurrentProgressPoints;

            // If points grew, the bar first jumps to the cached value without animation and then
            // animates to the new total: a cached 20 and a current 28 animate from 20 to 28.
            // Otherwise it animates straight to the current total.
            if (ProgressPoints > UIValueCache.CachedTourProgressPoints)
            {
                SetTierProgressBar(UIValueCache.CachedTourProgressPoints, false);
            }
            SetTierProgressBar(ProgressPoints, true);
        }

        public void InitializeBossProgress()
        {
            // Unity objects compare equal to null once destroyed, so such entries are skipped.
            for (int i = 0; i < BossMarkersList.Count; i++)
            {
                if (BossMarkersList[i] != null)
                    Destroy(BossMarkersList[i].gameObject);
            }
            BossMarkersList.Clear();
            CreateBossMarkers();
            ToggleBossMarkers(true);
        }

        private void CreateMapMarkers()
        {
            for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
            {
                // Markers go under CareerMenu's MapPanel, not this tab's MapPanel field, and stay
                // inactive until ToggleMapMarkers shows them.
                GameObject raceMarker = Instantiate(RaceMarkerPrefab);

                MapMarkerItem mm = raceMarker.GetComponent<MapMarkerItem>();

                raceMarker.transform.SetParent(UIManager.instance.GetMenu<CareerMenu>().MapPanel);
                raceMarker.transform.localPosition = new Vector3(0, 0, 0);
                raceMarker.transform.localScale = new Vector3(1, 1, 1);
                raceMarker.gameObject.SetActive(false);

                mm.MapPreview = OnlineTrackHandler.OnlineTracks[i];
                mm.MarkerTransform = ActiveMapMarkerPositions[i];
                mm.PositionText.gameObject.SetActive(false);
                mm.ToggleSelection(false);
                // mm is declared inside the loop, so each listener opens the dialog for its own
                // marker's track; the second listener then refreshes all markers.
                mm.Button.onClick.AddListener(() =>
                {
                    UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(mm.MapPreview);
                });
                mm.Button.onClick.AddListener(() => RefreshMapMarkers());

                MapMarkersList.Add(mm);
            }

            // Positions are applied only after the instantiation loop, from MarkerTransform, which
            // holds an anchored position.
            foreach (MapMarkerItem obj in MapMarkersList)
            {
                obj.GetComponent<RectTransform>().anchoredPosition = obj.MarkerTransform;
            }
        }

        private void CreateBossMarkers()
        {
            // The loop starts at 1, so Bosses[0] never gets a marker, and boss i uses
            // BossMapMarkerPositions[i - 1].
            for (int i = 1; i < BossManager.Instance.BossCount; i++)
            {
                int id = BossManager.Instance.Bosses[i].BossId;

                if (!PlayerProgression.BeatedBosses.Contains(id))
                {
                    GameObject raceMarker = Instantiate(RaceMarkerPrefab);
                    MapMarkerItem mm = raceMarker.GetComponent<MapMarkerItem>();

                    raceMarker.transform.SetParent(UIManager.instance.GetMenu<CareerMenu>().MapPanel);
                    raceMarker.transform.localPosition = new Vector3(0, 0, 0);
                    raceMarker.transform.localScale = new Vector3(1, 1, 1);
                    raceMarker.gameObject.SetActive(false);

                    mm.MarkerTransform = BossMapMarkerPositions[i - 1].anchoredPosition;
                    mm.MarkerImage.sprite = BossMarkerSprite;

                    // A boss whose id is at or below the player's league rank shakes in a loop,
                    // and a higher one shows a lock; both open the same boss join dialog on click.
                    if (PlayerProgression.GetCurrentLeagueRank >= id)
                    {
                        mm.AnimateLoopMarker(0.5f, DOTweenAnimationType.ShakeScale);
                        mm.Button.onClick.AddListener(() =>
                        {
                            UIDialogManager.instance.ToggleBossJoin(id);
                        });
                    }
                    else
                    {
                        mm.Lock.SetActive(true);
                        mm.Button.onClick.AddListener(() =>
                        {
                            UIDialogManager.instance.ToggleBossJoin(id);
                        });
                    }

                    BossMarkersList.Add(mm);
                    // Stops after the first unbeaten boss, so only one boss marker appears at a
                    // time.
                    break;
                }
            }

            foreach (MapMarkerItem obj in BossMarkersList)
            {
                obj.GetComponent<RectTransform>().anchoredPosition = obj.MarkerTransform;
            }
        }

        public void UpdateMarkers()
        {
            // MapMarkersList[i] must belong to OnlineTracks[i], which holds because
            // CreateMapMarkers builds them in that order; tracks without a tier hide their trophy
            // image.
            for (int i = 0; i < OnlineTrackHandler.NumOfTracks; i++)
            {
                if (OnlineTrackHandler.OnlineTracks[i].PlayerTier != null)
                {
                    SetTierMarkerSprites(OnlineTrackHandler.OnlineTracks[i].PlayerTier, i);
                    MapMarkersList[i].TierImage.gameObject.SetActive(true);
                }
                else
                {
                    MapMarkersList[i].TierImage.gameObject.SetActive(false);

                }
            }
        }

        private void ToggleMapMarkers(bool open)
        {
            if (open)
            {

                // The AnimateMarker argument grows by 0.2 per marker, giving 0, 0.2, 0.4 and so on
                // down the list.
                float _multiplier = 0f;
                for (int i = 0; i < MapMarkersList.Count; i++)
                {
                    MapMarkersList[i].gameObject.SetActive(true);
                    MapMarkersList[i].AnimateMarker(_multiplier);
                    // The marker whose track id matches GameManager.CurrentTrackId gets the larger
                    // trophy animation; all others get the small one.
                    if (MapMarkersList[i].MapPreview.MapData.Id == GameManager.CurrentTrackId)
                    {
                        MapMarkersList[i].AnimateTrophy(0.5f, 3f, true);
                    }
                    else
                    {
                        MapMarkersList[i].AnimateTrophy(0.2f, 1.2f, false);
                    }
                    _multiplier += 0.2f;
                }

                // Clearing the id after one pass means the highlight plays only on the first
                // showing after the id was set.
                if(GameManager.CurrentTrackId != string.Empty)
                {
                    GameManager.CurrentTrackId = string.Empty;
                }
            }
            else
            {
                for (int i = 0; i < MapMarkersList.Count; i++)
                {
                    MapMarkersList[i].gameObject.SetActive(false);
                }
            }
        }

        private void ToggleBossMarkers(bool open)
        {
            if (open)
            {

                // Boss markers start their argument at 0.2 instead of 0.
                float _multiplier = 0.2f;
                for (int i = 0; i < BossMarkersList.Count; i++)
                {
                    BossMarkersList[i].gameObject.SetActive(true);
                    BossMarkersList[i].AnimateMarker(_multiplier);                    
                    _multiplier += 0.2f;
                }
            }
            else
            {
                for (int i = 0; i < BossMarkersList.Count; i++)
                {
                    BossMarkersList[i].gameObject.SetActive(false);
                }
            }
        }

        private void SetTierProgressBar(float progressPoints, bool animate)
        {
            this.TourProgressBar.SetBar(progressPoints, BaseProgressBar.Orientation.Vertical, animate);
        }

        private void AddProgressPoints(int points)
        {
            ProgressPoints += points;
        }

        /// <summary>
        /// TierTrophieSprites needs at least four entries, used in order for First through Fourth.
        /// </summary>
        private void SetTierMarkerSprites(RewardTier? tier, int trackIndex)
        {
            if (tier != null)
            {
                switch (tier)
                {
                    case RewardTier.First: MapMarkersList[trackIndex].TierImage.sprite = TierTrophieSprites[0]; break;
                    case RewardTier.Second: MapMarkersList[trackIndex].TierImage.sprite = TierTrophieSprites[1]; break;
                    case RewardTier.Third: MapMarkersList[trackIndex].TierImage.sprite = TierTrophieSprites[2]; break;
                    case RewardTier.Fourth: MapMarkersList[trackIndex].TierImage.sprite = TierTrophieSprites[3]; break;
                    default: break;
                }
            }
        }

        public void DeinitalizeAndClear()
        {
            _initialized = false;

            for (int i = 0; i < MapMarkersList.Count; i++)
            {
                Destroy(MapMarkersList[i].gameObject);
            }

            for (int i = 0; i < ProgressMarkersList.Count; i++)
            {
                Destroy(ProgressMarkersList[i].gameObject);
            }

            MapMarkersList.Clear();
            ProgressMarkersList.Clear();

            RefreshMapMarkers();

            // Deactivating runs OnDisable, which hides the boss markers; the map marker list is
            // already empty by then.
            gameObject.SetActive(false);
        }

        private void SetMapMarkers()
        {
        }
        #endregion

        public void GetTracks()
        {
            // The first tutorial tour whose flag is 0 is loaded, in the order A, B, C. Once all
            // three are non-zero, the server is asked for Enums.TOUR_TRACK_COUNT random tracks.
            if (PlayerPrefs.GetInt("KEY_A_TUTORIAL_TOUR_DONE") == 0)
            {
                SetTutorialTour("A");
            }
            else if (PlayerPrefs.GetInt("KEY_B_TUTORIAL_TOUR_DONE") == 0)
            {
                SetTutorialTour("B");
            }
            else if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 0)
            {
                SetTutorialTour("C");
            }
            else
            {
                RaceCentralClient.TourApi.GetRandom(Enums.TOUR_TRACK_COUNT, GetNewTourTracksCallback);
            }
        }

        public void GetNewTourTracksCallback(Bellaria.Azure.Result<List<TourMapPreview>> response)
        {
            if (response.Success)
            {
                // Clearing ActiveTour drops the old tour. InitializeTourProgress below reads
                // ActiveTour again, so SetTourTracks must leave a new one set.
                PlayerProgression.ActiveTour = null;
                var result = response.Data;
                OnlineTrackHandler.instance.ClearOnlineTracksData();
                GameManagerBackendHandler.instance.SetTourTracks(result);
                InitializeTourProgress();
                SetButtons();
            }
            else
            {
                // On failure a fatal error is shown and setTryFoundOnlineTracks(true) is called,
                // while the marker layout is left as it was.
                Debug.Log("Fail GetTracks!");
                ErrorManager.ShowFatalError(response.Error.Message, "Error", null);
                OnlineTrackHandler.instance.setTryFoundOnlineTracks(true);
            }

            // The loading transition ends whether or not the request succeeded.
            UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
        }

        private void CheckForTutorial()
        {
            // Advances the forced tutorial only at the tour stage and only from step 0.
            if (TutorialManager.instance != null)
            {
                if (TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour)
                {
                    if (TutorialManager.ForcedStep == 0)
                    {
                        TutorialManager.instance.ProgressForcedTutorial();
                    }
                }
            }
        }

        public void OnTourInfoButtonClicked()
        {
            // Uses the same finish check as OnEnable: a finished tour opens the finish dialog and
            // rewinds the button tween, and otherwise the info dialog opens.
            if(TourFinished)
            {
                UIManager.instance.GetMenu<CareerMenu>().OpenTourFinishDialog();

                TourFinishButton.GetComponent<DOTweenAnimation>().DORewind();
            }
            else
            {
                UIManager.instance.GetMenu<CareerMenu>().OpenTourInfoDialog();
            }
        }

        public void AnimateTourFinishButton()
        {
            TourFinishButton.GetComponent<DOTweenAnimation>().DORestart(false);
        }

        private void SetTutorialTour(string paramTour)
        {
            // The active tour and online track data are cleared before the tutorial tour for the
            // given letter is loaded and saved with the career data; then the markers are rebuilt.
            // This path ends with PhaseReady on the transition dialog rather than EndLoading.
            PlayerProgression.ActiveTour = null;
            OnlineTrackHandler.instance.ClearOnlineTracksData();
            PlayerProgression.ActiveTour = DataUtils.LoadCryptTourData(paramTour);
            DataUtils.SaveCareerData();
            
            InitializeTourProgress();
            SetButtons();
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
        }
    }

    #endregion
}
