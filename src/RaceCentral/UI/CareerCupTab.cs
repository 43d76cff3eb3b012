/*
 * Runs the career cup screen: it places one animated marker per cup race on the map, marks each
 * with the player's finishing result, and shows the cup scoreboard rows. OnEnable either rebuilds
 * everything through Initialize or, if a cup is already set up, shows the existing markers and
 * standings again. Initialize gets the cup from the backend when none is selected (CupCallback
 * then calls Initialize again). It opens the join preview when the user has not participated, with
 * GetJoinCupCallBack continuing on success, or goes straight to SetDailyCup. InitializeCup builds
 * markers from positions that are shuffled once per cup and kept in PlayerProgression.ActiveCup,
 * and it asks for the scoreboard; GetCupStandingCallback fills the rows. The flags _initialized,
 * _cupScoresReceived and _userInTop3 decide what OnEnable and the toggle methods show, and
 * DeinitializeAndClear resets them.
 */
using System;
using System.Collections.Generic;
using Bellaria.Extensions;
using Bellaria.Facebook;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace RaceCentral.UI
{
    public class CareerCupTab : CareerBaseTab
    {

        /// <summary>
        /// Set only by SetDailyCup; OnEnable uses it to choose between a full rebuild and reshowing
        /// existing markers. It is cleared when no cup is selected, when cup results are waiting in
        /// the mailbox, or by DeinitializeAndClear.
        /// </summary>
        private bool _initialized;

        #region Marker
        [Header("Race Markers Elements")]
        public GameObject RaceMarkerPrefab;
        /// <summary>
        /// Candidate marker spots. InitializeCup shuffles this array in place, and marker i takes
        /// entry i, so it needs at least as many entries as the cup has maps.
        /// </summary>
        public RectTransform[] AllMapMarkerPositions;
        /// <summary>
        /// Indexed by race position minus one for positions 1 to 3, so it needs three sprites
        /// ordered from first to third.
        /// </summary>
        public Sprite[] PositionTrophieSprites;
        public Sprite RaceFinishedSprite;
        /// <summary>
        /// Anchored position for each map index, either freshly shuffled or restored from the saved
        /// ActiveCup so markers keep their places between sessions.
        /// </summary>
        private Vector2[] ActiveMapMarkerPositions;
        #endregion

        #region Map
        [Header("Map Elements")]
        public Transform MapPanel;
        #endregion

        #region Progress
        [Header("Progress Elements")]
        public Transform ProgressionPanel;
        public float MarkerLayoutGroupSpacing;
        #endregion

        #region Cup Standings
        [Header("Cup Standings Elements")]
        public GameObject CupStandingsPanel;
        /// <summary>
        /// Row i is filled from _cupStandings[i], so rows follow the order the scoreboard response
        /// gives.
        /// </summary>
        public PlayerItem[] CupStandingItems;
        /// <summary>
        /// Separate row for the user, shown only when the user does not appear in a filled
        /// CupStandingItems row.
        /// </summary>
        public PlayerItem UserStandingItem;
        public GameObject LoadingIcon;

        public Button LeaderboardButton;
        public Sprite LbButtonSpritePressed;
        public Sprite LbButtonSprite;
        #endregion

        #region Marker Lists
        [Header("Marker Lists")]
        private List<MapMarkerItem> ProgressMarkersList = new List<MapMarkerItem>();

        /// <summary>
        /// Replaced as a whole by each successful scoreboard response.
        /// </summary>
        private List<CupStandingItem> _cupStandings = new List<CupStandingItem>();
        public List<CupStandingItem> CupStandings
        {
            get { return _cupStandings; }
        }

        /// <summary>
        /// True when the user occupies a filled top row; while true, the separate UserStandingItem
        /// is left hidden.
        /// </summary>
        private bool _userInTop3;
        /// <summary>
        /// Stops InitializeCup from requesting the scoreboard again and decides whether row avatars
        /// and names are visible.
        /// </summary>
        private bool _cupScoresReceived;
        #endregion

        private string previousCupId;

        #region Initialization
        /// <summary>
        /// CheckCupEnd can leave SelectedCup null, so it is checked again afterwards; in that case
        /// the loading transition is simply ended. With no cup selected at first, the transition is
        /// shown and the cup is requested, and CupCallback comes back here.
        /// </summary>
        public void Initialize()
        {

            if (CupManager.SelectedCup != null)
            {
                CupManager.instance.CheckCupEnd();

                if (CupManager.SelectedCup != null)
                {
                    if (!CupManager.SelectedCup.Participated)
                    {
                        // Markers are built only after joining succeeds, inside
                        // GetJoinCupCallBack.
                        UIManager.instance.GetMenu<CareerMenu>().OpenCupPreviewDialog(CupManager.SelectedCup, GetJoinCupCallBack);
                    }
                    else
                    {
                        SetDailyCup();
                    }
                }
                else
                {
                    UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
                }
            }
            else
            {
                UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Cup);
                RaceCentralClient.CupApi.Get(CupCallback);
            }
        }
        #endregion

        /// <summary>
        /// Runs on every activation: it clears the current track and switches the game mode to Cup
        /// before deciding how to rebuild.
        /// </summary>
        private void OnEnable()
        {
            GameManager.CurrentTrackId = string.Empty;
            GameManager.CurrentGameMode = Enums.GameModes.Cup;
            
            if(CupManager.SelectedCup == null)
                _initialized = false;

            // Pending cup results are shown one at a time (the first entry), and the full rebuild
            // path is forced.
            if(GameManager.instance.Mailbox.CupResults.Count > 0)
            {
                UIDialogManager.instance.ToggleCupResult(GameManager.instance.Mailbox.CupResults[0]);
                _initialized = false;
            }

            if (!_initialized)
            {

                // Clearing this makes InitializeCup fetch a fresh scoreboard; the panel stays
                // hidden and rows show without avatars or names until the callback arrives.
                _cupScoresReceived = false;

                CupStandingsPanel.SetActive(false);
                TogglePlayerItems(true, false);
                Initialize();
            }
            else
            {
                // Reshow path: markers kept from the last build are animated back in, and the
                // filled rows are made visible.
                previousCupId = CupManager.SelectedCup.CupId;
                ToggleMapMarkers(true);
                TogglePlayerItems(true, true);
                FillPlayerItems();
            }

            // Both paths run this. While Initialize is still waiting on the network,
            // MapMarkersList can be empty, and UpdateBarPositions then skips every index.
            RefreshMapMarkers();
            UpdateBarPositions(CupManager.instance.Positions);
        }

        /// <summary>
        /// Markers are only hidden, not destroyed, so the reshow branch of OnEnable can reuse them;
        /// the standings dialog is closed too.
        /// </summary>
        private void OnDisable()
        {
            ToggleMapMarkers(false);

            TogglePlayerItems(false, true);
            ToggleStandings(false);
        }

        public void ResetTabView()
        {
            ToggleStandings(false);
        }

        public void SetDailyCup()
        {
            _initialized = true;
            InitializeCup();
        }

        #region Markers
        /// <summary>
        /// Old markers are destroyed first so repeated calls do not stack duplicates. Positions
        /// must be set before CreateMapMarkers, which indexes ActiveMapMarkerPositions by map. An
        /// empty saved array (which GetJoinCupCallBack sets for a new cup) triggers a shuffle;
        /// otherwise the saved layout is reused.
        /// </summary>
        public void InitializeCup()
        {
            for (int i = 0; i < MapMarkersList.Count; i++)
            {
                Destroy(MapMarkersList[i].gameObject);
            }

            MapMarkersList.Clear();

            if (!_cupScoresReceived)
            {
                GetCupStandings();
            }

            if (PlayerProgression.ActiveCup.CupRaceMarkerPositions.Length == 0)
            {
                global::System.Random rng = new global::System.Random();
                // Shuffle reorders the serialized array itself; the resulting anchored positions
                // are copied into ActiveCup, and GetJoinCupCallBack saves career data after this
                // call so the layout persists.
                AllMapMarkerPositions.Shuffle(rng);
                ActiveMapMarkerPositions = AllMapMarkerPositions.Select(x => x.anchoredPosition).ToArray();

                PlayerProgression.ActiveCup.CupRaceMarkerPositions = ActiveMapMarkerPositions;
            }
            else
            {
                ActiveMapMarkerPositions = PlayerProgression.ActiveCup.CupRaceMarkerPositions;
            }

            CreateMapMarkers();

            CupManager.instance.FindCupPositions(GameManager.UserId);
            ToggleMapMarkers(true);
            previousCupId = CupManager.SelectedCup.CupId;
        }

        /// <summary>
        /// Creates a prefab of the race selection object for player to select and put it in the UI game object
        /// </summary>
        private void CreateMapMarkers()
        {
            // Marker i, MapPreviews[i] and ActiveMapMarkerPositions[i] are tied together by index,
            // and UpdateBarPositions relies on the same index. Markers start inactive until
            // ToggleMapMarkers shows them.
            int cupMapCount = CupManager.instance.GetCupMapCount();

            for (int i = 0; i < cupMapCount; i++)
            {
                GameObject go = Instantiate(RaceMarkerPrefab);
                MapMarkerItem mm = go.GetComponent<MapMarkerItem>();
                go.transform.SetParent(UIManager.instance.GetMenu<CareerMenu>().MapPanel);
                go.transform.localPosition = new Vector3(0f, 0f, 0f);
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                go.gameObject.SetActive(false);

                mm.MapPreview = CupManager.SelectedCup.MapPreviews[i];
                mm.Completed = CupManager.SelectedCup.MapPreviews[i].IsCompleted;
                mm.MarkerTransform = ActiveMapMarkerPositions[i];

                mm.PositionText.gameObject.SetActive(false);
                mm.ToggleSelection(false);

                // mm is declared inside the loop, so each lambda captures its own marker and opens
                // that marker's race info; the second listener refreshes markers after the click.
                mm.Button.onClick.AddListener(() => UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(mm.MapPreview));
                mm.Button.onClick.AddListener(() => RefreshMapMarkers());

                MapMarkersList.Add(mm);
            }

            // Anchored positions are applied after every marker is parented, replacing the zero
            // local position set during creation.
            foreach (MapMarkerItem m in MapMarkersList)
            {
                m.GetComponent<RectTransform>().anchoredPosition = m.MarkerTransform;
            }
        }

        /// <summary>
        /// Creates a prefab of the race selection object for player to select and put it in the progression panel
        /// </summary>
        private void CreateProgressMarkers()
        {

            ProgressionPanel.GetComponent<HorizontalLayoutGroup>().spacing = MarkerLayoutGroupSpacing;

            int cupMapCount = CupManager.instance.GetCupMapCount();

            for (int i = 0; i < cupMapCount; i++)
            {
                GameObject go = Instantiate(RaceMarkerPrefab);
                MapMarkerItem pm = go.GetComponent<MapMarkerItem>();

                go.transform.SetParent(ProgressionPanel);
                go.transform.localPosition = new Vector3(0f, 0f, 0f);
                go.transform.localScale = new Vector3(1f, 1f, 1f);

                pm.transform.SetParent(ProgressionPanel);
                pm.MapPreview = CupManager.SelectedCup.MapPreviews[i];
                pm.Completed = CupManager.SelectedCup.MapPreviews[i].IsCompleted;

                pm.MarkerImage.sprite = UnselectedRaceMarker;

                pm.Button.onClick.AddListener(() => UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(pm.MapPreview));

                pm.PositionText.gameObject.SetActive(false);

                ProgressMarkersList.Add(pm);
            }
        }

        /// <summary>
        /// Opening staggers the markers by 0.2 seconds each, so the third marker starts at 0.4. The
        /// marker whose map matches CurrentTrackId gets the longer trophy animation (0.5, 3); the
        /// others get (0.2, 1.2, false).
        /// </summary>
        private void ToggleMapMarkers(bool open)
        {
            if (open)
            {
                float delay = 0f;
                for (int i = 0; i < MapMarkersList.Count; i++)
                {
                    MapMarkersList[i].gameObject.SetActive(true);
                    MapMarkersList[i].AnimateMarker(delay);

                    if (MapMarkersList[i].MapPreview.MapData.Id == GameManager.CurrentTrackId)
                    {
                        MapMarkersList[i].AnimateTrophy(0.5f, 3f);
                    }
                    else
                    {
                        MapMarkersList[i].AnimateTrophy(0.2f, 1.2f, false);
                    }
                    delay += 0.2f;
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

        /// <summary>
        /// paramPositions[i] is the user's result on map i. A null result shows "DNF" if that map
        /// is completed and otherwise hides the text. Indexes beyond either list are skipped.
        /// Example: {2, null, 7} with map 2 completed gives the second-place trophy, then "DNF",
        /// then "7".
        /// </summary>
        public void UpdateBarPositions(List<int?> paramPositions)
        {
            if (CupManager.SelectedCup != null)
            {
                int cupMapCount = CupManager.instance.GetCupMapCount();

                for (int i = 0; i < cupMapCount; i++)
                {
                    if (paramPositions.Count > i && MapMarkersList.Count > i)
                    {
                        if (paramPositions[i].HasValue)
                        {
                            SetMarkerRacePositions(MapMarkersList[i], paramPositions[i].Value);
                        }
                        else
                        {
                            if (CupManager.SelectedCup.MapPreviews[i].IsCompleted)
                            {
                                MapMarkersList[i].PositionText.text = "DNF";
                                MapMarkersList[i].PositionText.gameObject.SetActive(true);

                            }
                            else
                            {
                                MapMarkersList[i].PositionText.text = string.Empty;
                                MapMarkersList[i].PositionText.gameObject.SetActive(false);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positions 1 to 3 show a trophy sprite at index pos minus 1 and blank the text; higher
        /// positions show the number and hide the tier image. Example: 3 uses sprite index 2, and 5
        /// shows "5".
        /// </summary>
        private void SetMarkerRacePositions(MapMarkerItem marker, int pos)
        {
            if (pos < 4)
            {
                int positionIndex = pos - 1;
                marker.TierImage.gameObject.SetActive(true);
                marker.TierImage.sprite = PositionTrophieSprites[positionIndex];
                marker.PositionText.text = string.Empty;
            }
            else
            {
                marker.PositionText.text = pos.ToString();
                marker.PositionText.gameObject.SetActive(true);

                marker.TierImage.sprite = null;
                marker.TierImage.gameObject.SetActive(false);
            }
        }

        private void ToggleCupPositionsIOS()
        {
            for (int i = 0; i < CupManager.SelectedCup.MapPreviews.Count; i++)
            {
                if (CupManager.SelectedCup.MapPreviews[i].IsCompleted)
                {
                    MapMarkersList[i].TierImage.gameObject.SetActive(true);
                    MapMarkersList[i].TierImage.sprite = RaceFinishedSprite;
                }
                else
                {
                    MapMarkersList[i].TierImage.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        #region Deinitialization
        /// <summary>
        /// Resets all flags so the next OnEnable runs a full Initialize, destroys both marker
        /// lists, refreshes markers, then deactivates the tab, which also runs OnDisable.
        /// </summary>
        public void DeinitializeAndClear()
        {
            _initialized = false;
            _cupScoresReceived = false;

            _userInTop3 = false;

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

            gameObject.SetActive(false);
        }
        #endregion

        #region Backend
        /// <summary>
        /// The transition and preview dialog are closed whether joining succeeded or not. On
        /// success a new ActiveCup with an empty position array makes InitializeCup shuffle new
        /// marker spots, and saving afterwards stores them.
        /// </summary>
        public void GetJoinCupCallBack(Bellaria.Azure.Result<string> response)
        {
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
            UIManager.instance.GetMenu<CareerMenu>().CloseCupPreviewDialog();

            if (response.Success)
            {
                CupManager.instance.ParticipateCup(response.Data);
                PlayerProgression.ActiveCup = new ActiveCupData() { CupRaceMarkerPositions = new Vector2[0] };
                InitializeCup();
                DataUtils.SaveCareerData();
            }
            else
            {
                print("Couldn't join cup: " + response.Error.Message);
            }
        }
        #endregion

        #region Player Standings
        private void SetPlayerItemInfo()
        {
            for (int i = 0; i < CupStandingItems.Length; i++)
            {

            }
        }

        /// <summary>
        /// open sets the visibility of every row. Avatars and names appear only after scores have
        /// arrived. The user row follows open only when the user is not in the top rows; otherwise
        /// it stays as SetCupStandings left it.
        /// </summary>
        public void TogglePlayerItems(bool open, bool filled)
        {
            for (int i = 0; i < CupStandingItems.Length; i++)
            {
                CupStandingItems[i].gameObject.SetActive(open);
            }

            if (_cupScoresReceived)
            {
                for (int i = 0; i < CupStandingItems.Length; i++)
                {
                    CupStandingItems[i].AvatarImage.gameObject.SetActive(true);
                    CupStandingItems[i].NameText.gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < CupStandingItems.Length; i++)
                {
                    CupStandingItems[i].AvatarImage.gameObject.SetActive(false);
                    CupStandingItems[i].NameText.gameObject.SetActive(false);
                }
            }

            if (!_userInTop3)
            {
                UserStandingItem.gameObject.SetActive(open);
            }
        }

        /// <summary>
        /// Reveals the avatars and names, including those of the user row when it is needed, and
        /// then shows the whole standings panel.
        /// </summary>
        private void FillPlayerItems()
        {
            for (int i = 0; i < CupStandingItems.Length; i++)
            {
                CupStandingItems[i].AvatarImage.gameObject.SetActive(true);
                CupStandingItems[i].NameText.gameObject.SetActive(true);
            }
            if (!_userInTop3)
            {
                UserStandingItem.AvatarImage.gameObject.SetActive(true);
                UserStandingItem.NameText.gameObject.SetActive(true);
            }

            CupStandingsPanel.SetActive(true);
        }

        /// <summary>
        /// Only entries with a nonzero score fill a row, and the displayed position counts filled
        /// rows only. Example: scores [120, 0, 50] give positions 1, "-", 2. Finding the user in a
        /// filled row hides the separate user row.
        /// </summary>
        public void SetCupStandings()
        {
            _userInTop3 = false;

            int standingPosition = 1;

            for (int i = 0; i < CupStandingItems.Length; i++)
            {
                if (i < _cupStandings.Count && _cupStandings[i].Score != 0)
                {
                    CupStandingItems[i].Position = standingPosition;
                    CupStandingItems[i].Player = _cupStandings[i].Player;
                    CupStandingItems[i].NameText.text = _cupStandings[i].Player.Nickname;
                    CupStandingItems[i].AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(CupStandingItems[i].Player.AvatarCode, CupStandingItems[i].Player.FacebookId, 80, CupStandingItems[i].PictureCallback);
                    standingPosition++;

                    if (CupStandingItems[i].Player.Id == GameManager.UserId)
                    {
                        UserStandingItem.gameObject.SetActive(false);
                        UserStandingItem.Player = RaceCentralClient.CurrentPlayer;
                        _userInTop3 = true;
                    }
                }
                else
                {
                    CupStandingItems[i].NameText.text = "-";
                    CupStandingItems[i].AvatarImage.sprite = AvatarManager.instance.EmptyPlayerAvatar;
                }
            }

            if (!_userInTop3)
            {
                SetPlayerStanding();
            }

            FillPlayerItems();
        }

        /// <summary>
        /// Unlike SetCupStandings, this counts every entry, including zero scores. The position
        /// text is written only when the user's score is nonzero. Example: the user at index 4 with
        /// score 30 shows "5".
        /// </summary>
        private void SetPlayerStanding()
        {
            int standingPosition = 1;

            for (int i = 0; i < _cupStandings.Count; i++)
            {
                if (_cupStandings[i].Player.Id == GameManager.UserId)
                {
                    UserStandingItem.Player = RaceCentralClient.CurrentPlayer;
                    UserStandingItem.NameText.text = RaceCentralClient.CurrentPlayer.Nickname;
                    UserStandingItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(RaceCentralClient.CurrentPlayer.AvatarCode, RaceCentralClient.CurrentPlayer.FacebookId,80, UserStandingItem.PictureCallback);

                    if (_cupStandings[i].Score != 0)
                    {
                        UserStandingItem.PositionText.text = standingPosition.ToString();
                    }
                }

                standingPosition++;
            }
        }

        /// <summary>
        /// The loading icon stays visible until GetCupStandingCallback hides it or marks it failed.
        /// </summary>
        public void GetCupStandings()
        {
            ShowScoreLoadingIcon();
            RaceCentralClient.CupApi.GetScoreboards(CupManager.SelectedCup.CupPoolId, GetCupStandingCallback);
        }

        /// <summary>
        /// On failure _cupScoresReceived stays false, so the next InitializeCup requests the
        /// scoreboard again; the icon is left in its failed state and a fatal error is shown.
        /// </summary>
        public void GetCupStandingCallback(Bellaria.Azure.Result<List<CupStandingItem>> result)
        {
            if (result.Success)
            {
                HideScoreLoadingIcon();
                _cupStandings = new List<CupStandingItem>();
                _cupScoresReceived = true;
                _cupStandings = result.Data;
                SetCupStandings();
            }
            else
            {
                FailLoadScoresIcon();
                ErrorManager.ShowFatalError(result.Error.Message, "Error", null);
            }
        }
        #endregion

        #region Standings Dialog
        /// <summary>
        /// Reads the dialog's actual active state instead of a local flag, so the toggle stays
        /// correct if the dialog was closed elsewhere.
        /// </summary>
        public void OnCupStandingsButtonClicked()
        {
            CupStandingsDialog standingsDialog = UIManager.instance.GetMenu<CareerMenu>().GetDialog<CupStandingsDialog>();
            
            if (!standingsDialog.gameObject.activeSelf)
            {
                ToggleStandings(true);
            }
            else
            {
                ToggleStandings(false);
            }
        }

        /// <summary>
        /// The button sprite is swapped together with the dialog so the pressed look matches
        /// whether the dialog is open.
        /// </summary>
        private void ToggleStandings(bool open)
        {
            if (open)
            {
                LeaderboardButton.GetComponent<Image>().sprite = LbButtonSpritePressed;
                UIManager.instance.GetMenu<CareerMenu>().OpenCupStandingsDialog();

            }
            else
            {
                LeaderboardButton.GetComponent<Image>().sprite = LbButtonSprite;
                UIManager.instance.GetMenu<CareerMenu>().CloseCupStandingsDialog();

            }
        }
        #endregion

        #region Loading Icon
        public void ShowScoreLoadingIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
        }

        public void HideScoreLoadingIcon()
        {
            LoadingIcon.SetActive(false);
        }

        public void FailLoadScoresIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().FailLoad();
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// The response is passed to CupBackendHandler first, and Initialize runs again only if the
        /// game mode is still Cup when the response arrives.
        /// </summary>
        private void CupCallback(Bellaria.Azure.Result<CupPreview> response)
        {
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
            CupBackendHandler.instance.GetCupStartCallBack(response);
            
            if(GameManager.CurrentGameMode == Enums.GameModes.Cup)
                Initialize();
        }
        #endregion
    }
}
