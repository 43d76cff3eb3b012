/*
 * Drives the event tab of the career screen. On enable it makes sure an event is loaded and
 * joined, then shows it as one map marker. It then fetches event statistics for the top-three
 * standings and, when the user is not among them, the user's own score. Initialize branches on
 * EventManager.ActiveEvent: with no event it requests one and comes back through EventCallback;
 * with an unjoined event it joins through JoinEventCallback; otherwise it goes to SetEvent and
 * InitializeEvent. The flags _initialized, _topScoresFound, _playerScoreFound and _userInTop3 are
 * shared across these callbacks and decide which requests are repeated and which standing widgets
 * are shown.
 */
using System;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Azure;
using Bellaria.Facebook;
using System.Linq;
using RaceCentral.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Uses MapMarkersList and RefreshMapMarkers from CareerBaseTab, but this tab only ever holds
    /// one marker, the one for the active event.
    /// </summary>
    public class CareerEventTab : CareerBaseTab
    {
        [Header("Race Markers Elements")]
        public GameObject RaceMarkerPrefab;
        public RectTransform MapMarkerPosition;
        public Sprite EventMarkerSprite;
        /// <summary>
        /// The single marker built by InitializeEvent. It is destroyed before a new one is built
        /// and in DeinitializeAndClear, so re-enabling the tab does not stack markers.
        /// </summary>
        private MapMarkerItem activeMapMarker;

        [Header("Cup Standings Elements")]
        public GameObject EventStandingsPanel;
        public PlayerItem[] EventStandingItems;
        public PlayerItem UserStandingItem;
        public GameObject LoadingIcon;

        private Vector2 ActiveMapMarkerPosition;
        /// <summary>
        /// Result of the last GetEventScores call. It is a fresh empty ScoreboardItem when the
        /// server returns no player score, so SetPlayerStanding shows "-" as the position.
        /// </summary>
        private ScoreboardItem _playerScoreboardItem;
        /// <summary>
        /// Replaced by the statistics response's TopScores and trimmed to three entries by
        /// SetEventStandings.
        /// </summary>
        List<BaseHighscore> _eventTopScores = new List<BaseHighscore>();

        /// <summary>
        /// Set only by SetEvent when an active event exists; OnEnable uses it to choose between a
        /// first-time load and a quick re-show.
        /// </summary>
        bool _initialized = false;
        /// <summary>
        /// Set when the current user's id matches one of the top-three entries; it hides the
        /// separate user row and skips the own-score request.
        /// </summary>
        bool _userInTop3 = false;
        /// <summary>
        /// Set only when the score request returns a PlayerScore, so the own-score request is not
        /// repeated.
        /// </summary>
        bool _playerScoreFound = false;
        /// <summary>
        /// Set on a successful statistics response; while false, InitializeEvent fetches statistics
        /// again and TogglePlayerItems hides row contents.
        /// </summary>
        bool _topScoresFound = false;

        public void Initialize()
        {
            if (EventManager.ActiveEvent != null)
            {
                //Event Exsist
                EventManager.Instance.CheckEventEnd();

                // CheckEventEnd may clear ActiveEvent, so it is read again before it is used.
                if (EventManager.ActiveEvent != null)
                {
                    // An already joined event is shown directly; otherwise joining goes through
                    // the server first and ends in JoinEventCallback.
                    if (EventManager.ActiveEvent.Participated)
                    {
                        UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();

                        if (EventManager.ActiveEvent.VehicleData != null)
                        {
                            CarSelectHandler.instance.SetCarValues(null, EventManager.ActiveEvent.VehicleData);
                        }
                        else
                        {
                            // Without vehicle data the car selection is left as it was.
                            Debug.Log("Not Found Car.. Set TestCar!");
                        }

                        SetEvent();
                    }
                    else
                    {
                        JoinEvent();
                    }
                }
                else
                {
                    UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
                }
            }
            else
            {
                // With no event loaded, a transition is shown and the event is requested;
                // EventCallback calls Initialize again once the response is stored.
                UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Event, 2, 1.5f);
                //Event Null
                RaceCentralClient.EventApi.Get(EventCallback);
            }
        }

        private void OnEnable()
        {
            // Set before Initialize so that EventCallback's mode check passes while this tab is
            // the one waiting.
            GameManager.CurrentGameMode = Enums.GameModes.Event;

            // No active event means any cached standings belong to an old event, so every flag and
            // the cached list are reset.
            if (EventManager.ActiveEvent == null) {
                _eventTopScores.Clear ();
                _userInTop3 = false;
                _playerScoreFound = false;
                _initialized = false;
                _topScoresFound = false;
            }

            // On a first load the standings panel stays hidden until the statistics response fills
            // it. When the tab was already initialized, the marker is rebuilt and the panel shown
            // at once with the cached rows.
            if (!_initialized)
            {
                _playerScoreFound = false;
                _topScoresFound = false;
                _userInTop3 = false;
                EventStandingsPanel.SetActive(false);
                TogglePlayerItems(true);
                Initialize();
            }
            else
            {
                Initialize();
                RefreshMapMarkers();
                TogglePlayerItems(true);
                EventStandingsPanel.SetActive(true);
            }
        }

        private void OnDisable()
        {
            TogglePlayerItems(false);
            ToggleMapMarkers(false);
        }

        /// <summary>
        /// Rebuilds the event marker under the career map panel and opens the race info dialog for
        /// it. Statistics are fetched only while none have been found, so re-enabling the tab does
        /// not request them again.
        /// </summary>
        private void InitializeEvent()
        {
            if (activeMapMarker != null)
            {
                Destroy(activeMapMarker.gameObject);
            }

            MapMarkersList.Clear();

            if(!_topScoresFound)
                GetEventStatistics();

            GameObject homeMarker = Instantiate(RaceMarkerPrefab);
            MapMarkerItem mm = homeMarker.GetComponent<MapMarkerItem>();

            homeMarker.transform.SetParent(UIManager.instance.GetMenu<CareerMenu>().MapPanel);
            // The marker sits at the panel origin here; its map position goes through
            // MarkerTransform, taken from MapMarkerPosition.
            homeMarker.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            homeMarker.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // Kept hidden until ToggleMapMarkers shows and animates it.
            homeMarker.gameObject.SetActive(false);

            mm.MapPreview = EventManager.ActiveEvent.MapPreview;
            mm.Completed = EventManager.ActiveEvent.MapPreview.IsCompleted;
            mm.MarkerTransform = MapMarkerPosition.anchoredPosition;

            mm.PositionText.gameObject.SetActive(false);
            mm.ToggleSelection(false);

            // Two listeners run in order on each click: the race info dialog opens, then the
            // markers refresh.
            mm.Button.onClick.AddListener(() =>
            {
                UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(mm.MapPreview);
            });
            mm.Button.onClick.AddListener(() =>
            {
                RefreshMapMarkers();
            });

            activeMapMarker = mm;

            MapMarkersList.Add(mm);

            ToggleMapMarkers(true);

            // The race info dialog opens straight away, without waiting for a click on the marker.
            UIManager.instance.GetMenu<CareerMenu>().OpenRaceInfoDialog(activeMapMarker.MapPreview);
            RefreshMapMarkers();
        }
        

        /// <summary>
        /// Shows the marker with a zero animation delay, as there is only one marker, or just hides
        /// it.
        /// </summary>
        private void ToggleMapMarkers(bool open)
        {
            if (activeMapMarker != null)
            {
                if (open)
                {
                    float delay = 0.0f;
                    activeMapMarker.gameObject.SetActive(true);
                    activeMapMarker.AnimateMarker(delay);
 
                }
                else
                    activeMapMarker.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the load flags and removes the marker so the next OnEnable runs a full first
        /// load, then deactivates the tab.
        /// </summary>
        public void DeinitializeAndClear()
        {
            _initialized = false;

            _playerScoreFound = false;
            _topScoresFound = false;

            if (activeMapMarker != null)
            {
                Destroy(activeMapMarker.gameObject);
            }

            MapMarkersList.Clear();
            RefreshMapMarkers();

            base.gameObject.SetActive(false);
        }
        /// <summary>
        /// Fills the top-three rows from _eventTopScores. For example, 5 scores lose two entries
        /// through RemoveRange(3, 2). With 2 scores and 3 rows, the third row shows "-" and the
        /// empty avatar. With no scores every row is emptied.
        /// </summary>
        private void SetEventStandings()
        {
            if (_eventTopScores.Count > 0)
            {
                if (_eventTopScores.Count > 3)
                    _eventTopScores.RemoveRange(3, (_eventTopScores.Count - 3));

                for (int i = 0; i < EventStandingItems.Length; i++)
                {
                    if (i < _eventTopScores.Count)
                    {
                        EventStandingItems[i].AvatarCode = _eventTopScores[i].Player.AvatarCode;
                        EventStandingItems[i].Time = _eventTopScores[i].BestLap;
                        EventStandingItems[i].Player = _eventTopScores[i].Player;

                        EventStandingItems[i].NameText.text = EventStandingItems[i].Player.Nickname;
                        EventStandingItems[i].AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(EventStandingItems[i].AvatarCode, EventStandingItems[i].Player.FacebookId, 80, EventStandingItems[i].PictureCallback);

                        // When the user is among the top three, the separate user row is hidden.
                        if (_eventTopScores[i].Player.Id == GameManager.UserId)
                        {
                            _userInTop3 = true;
                            UserStandingItem.Player = RaceCentralClient.CurrentPlayer;
                            UserStandingItem.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        EventStandingItems[i].NameText.text = "-";
                        EventStandingItems[i].AvatarImage.sprite = AvatarManager.instance.EmptyPlayerAvatar;
                    }
                }
            }
            else
                EmptyTopScoresItems();

            // The user's own rank is fetched only when they are outside the top three and it has
            // not been loaded yet. The request is asynchronous, so FillPlayerItems runs before its
            // answer arrives.
            if (!_userInTop3 && !_playerScoreFound)
                GetEventScores();

            FillPlayerItems();
        }

        private void EmptyTopScoresItems()
        {
            for (int i = 0; i < EventStandingItems.Length; i++)
            {
                EventStandingItems[i].NameText.text = "-";
                EventStandingItems[i].AvatarImage.sprite = AvatarManager.instance.EmptyPlayerAvatar;
            }
        }

        /// <summary>
        /// Shows the current player's name and avatar in the user row. The rank comes from
        /// playerScoreItem.Position, or is "-" when there is no highscore.
        /// </summary>
        private void SetPlayerStanding(ScoreboardItem playerScoreItem)
        {
            UserStandingItem.Player = RaceCentralClient.CurrentPlayer;

            if (playerScoreItem.Highscore != null)
            {
                UserStandingItem.NameText.text = RaceCentralClient.CurrentPlayer.Nickname;
                UserStandingItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(RaceCentralClient.CurrentPlayer.AvatarCode, RaceCentralClient.CurrentPlayer.FacebookId, 80, UserStandingItem.PictureCallback);
                UserStandingItem.PositionText.text = playerScoreItem.Position.ToString();
            }
            else
            {
                UserStandingItem.NameText.text = RaceCentralClient.CurrentPlayer.Nickname;
                UserStandingItem.AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(RaceCentralClient.CurrentPlayer.AvatarCode, RaceCentralClient.CurrentPlayer.FacebookId, 80, UserStandingItem.PictureCallback);
                UserStandingItem.PositionText.text = "-";
            }
        }

        #region ShowCareerCup Animations

        /// <summary>
        /// Shows or hides the standing rows. Names and avatars stay hidden until statistics have
        /// loaded, so rows appear empty while loading. The user row is left alone when the user is
        /// in the top three.
        /// </summary>
        public void TogglePlayerItems(bool open)
        {
            for (int i = 0; i < EventStandingItems.Length; i++)
                EventStandingItems[i].gameObject.SetActive(open);

            if (_topScoresFound)
            {
                for (int i = 0; i < EventStandingItems.Length; i++)
                {
                    EventStandingItems[i].AvatarImage.gameObject.SetActive(true);
                    EventStandingItems[i].NameText.gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < EventStandingItems.Length; i++)
                {
                    EventStandingItems[i].AvatarImage.gameObject.SetActive(false);
                    EventStandingItems[i].NameText.gameObject.SetActive(false);
                }
            }

            //If user not in top 3
            if (!_userInTop3)
            {
                UserStandingItem.gameObject.SetActive(open);

                if (_playerScoreFound)
                {
                    UserStandingItem.AvatarImage.gameObject.SetActive(true);
                    UserStandingItem.NameText.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Reveals names and avatars on every top row, and on the user row when the user is outside
        /// the top three, then shows the standings panel.
        /// </summary>
        private void FillPlayerItems()
        {
            for (int i = 0; i < EventStandingItems.Length; i++)
            {
                EventStandingItems[i].AvatarImage.gameObject.SetActive(true);
                EventStandingItems[i].NameText.gameObject.SetActive(true);
            }

            //If user not in top 3
            if (!_userInTop3)
            {
                UserStandingItem.AvatarImage.gameObject.SetActive(true);
                UserStandingItem.NameText.gameObject.SetActive(true);
            }

            EventStandingsPanel.SetActive(true);
        }

        private void ToggleUserItem(bool open)
        {
        }



        /*=======================================
        * Calling Callback Methods. Join Event
         =======================================*/
        public void JoinEvent()
        {
            EventManager.Instance.JoinEvent(JoinEventCallback);
        }

        private void SetEvent()
        {
            if (EventManager.ActiveEvent != null)
            {
                _initialized = true;
                InitializeEvent();
            }

            UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
        }

        #region Get Event Player Scores

        /// <summary>
        /// On success the returned string goes to ParticipateInEvent before SetEvent, which builds
        /// the marker and ends the loading transition. On failure only the loading transition is
        /// ended.
        /// </summary>
        public void JoinEventCallback(Result<string> response)
        {
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();

            if (response.Success)
            {
                EventManager.Instance.ParticipateInEvent(response.Data);
                SetEvent();

                if (EventManager.ActiveEvent.VehicleData != null)
                {
                    CarSelectHandler.instance.SetCarValues(null, EventManager.ActiveEvent.VehicleData);
                }
                else
                {
                    Debug.Log("Not Found Car.. !");
                }
            }
            else
            {
                Debug.Log("Fail Join Event! " + response.Error);
                UIDialogManager.instance.GetDialog<TransitionDialog>().EndLoading();
            }
        }

        public void GetEventScores()
        {
            // Asks for 10 scores sorted by best lap; the handler keeps the highscore list and the
            // player's own score.
            RaceCentralClient.HighscoreApi.GetEventScore(EventManager.ActiveEvent.EventId, EventManager.ActiveEvent.EventPoolId, 10, SortBy.BestLap, GetEventScoresCallback);
        }

        public void GetEventStatistics()
        {
            ShowScoreLoadingIcon();
            RaceCentralClient.EventApi.GetStatistics(EventManager.ActiveEvent.EventPoolId, GetEventStatisticsCallback);
        }

        /// <summary>
        /// On failure the loading icon switches to its failed state and _topScoresFound stays
        /// false, so the next InitializeEvent fetches again.
        /// </summary>
        public void GetEventStatisticsCallback(Result<EventStatistics> response)
        {
            if (response.Success)
            {
                HideScoreLoadingIcon();
                _topScoresFound = true;
                EventManager.EventScores.Clear();
                EventManager.EventScores = response.Data.TopScores;
                _eventTopScores = response.Data.TopScores;

                SetEventStandings();
            }
            else
            {
                FailLoadScoresIcon();
                Debug.Log(response.Error.Message);
            }
        }

        public void GetEventScoresCallback(Result<ScoreResult> response)
        {
            if (response.Success)
            {
                // Each scoreboard entry is reduced to its Highscore and stored in
                // EventManager.EventSessionScores.
                EventManager.EventSessionScores = response.Data.Scores.Select(x => x.Highscore).ToList();

                _playerScoreboardItem = new ScoreboardItem();

                // Without a player score the empty item is passed on, so the user row still shows
                // the nickname and avatar, with "-" as rank.
                if (response.Data.PlayerScore != null)
                {
                    _playerScoreboardItem = response.Data.PlayerScore;
                    _playerScoreFound = true;

                    SetPlayerStanding(_playerScoreboardItem);
                }
                else
                {
                    SetPlayerStanding(_playerScoreboardItem);
                }
            }
            else
            {
                // On failure only the error is logged; the user row keeps whatever it showed
                // before.
                Debug.Log(response.Error.Message);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Shows the score loading icon and starts its animation while statistics are requested.
        /// </summary>
        public void ShowScoreLoadingIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().StartLoadingAnimation();
        }

        public void HideScoreLoadingIcon()
        {
            LoadingIcon.SetActive(false);
        }

        /// <summary>
        /// Keeps the icon visible but in its failed state, so the empty standings are shown as a
        /// failed load.
        /// </summary>
        public void FailLoadScoresIcon()
        {
            LoadingIcon.SetActive(true);
            LoadingIcon.GetComponent<LoadingIcon>().FailLoad();
        }

        /// <summary>
        /// Hands the event response to EventBackendHandler, then re-enters Initialize only if the
        /// game mode is still Event. If the mode changed while the request was pending, the tab
        /// does not load.
        /// </summary>
        private void EventCallback(Result<EventPreview> response)
        {
            UIDialogManager.instance.GetDialog<TransitionDialog>().PhaseReady();
            EventBackendHandler.instance.GetEventStartCallback(response);

            if (GameManager.CurrentGameMode == Enums.GameModes.Event)
                Initialize();
        }
    }
}
