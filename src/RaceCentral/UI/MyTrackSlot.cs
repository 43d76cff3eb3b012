/*
 * Shows one of the player's own track slots, extending the public slot view with build, edit,
 * claim and status controls. SetMyTrackData requests the track from PlayerApi.GetMyTrack when the
 * user differs from the last one, and otherwise redraws from cached data. SetMyTrackUI then picks
 * a state. A locally saved editor map wins; otherwise the server's LockTime chooses between
 * Locked, Published and NotReleased, and no data at all means Empty. ToggleSlotState shows the
 * controls for that state and initializes the status and claim containers, while Refresh and the
 * lock-time-over handler force a refetch by clearing the remembered user id.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    #pragma warning disable 649

    public class MyTrackSlot : PublicTrackSlot
    {
        /// <summary>
        /// Subscribers receive the slot and whether a league prize was found the last time the slot
        /// was shown as Published.
        /// </summary>
        public delegate void BuildButtonEventHandler(MyTrackSlot trackSlot, bool prizeAvailable);
        public static event BuildButtonEventHandler OnBuildButtonClicked;

        [Header("Editable Containers")]
        public StatusContainer StatusContainer;
        public ClaimContainer ClaimContainer;
        public Button BuildButton;
        public Button EditButton;
        public Image NotificationIcon;

        /// <summary>
        /// Reset on each SetMyTrackData call and set only by the Published case, when the track's
        /// target league tier is below the player's.
        /// </summary>
        private bool _prizeAvailable;

        /// <summary>
        /// Hides the base class's CurrentMyTrack with the fuller MyTrack type. Code in this class
        /// reads and writes this field.
        /// </summary>
        public MyTrack CurrentMyTrack;
        protected MapData _currentMapData;
        public MapData CurrentMapData
        {
            // While a track is loaded, its map data wins and the backing field is ignored. Values
            // stored through the setter are only visible when CurrentMyTrack is null.
            get 
            {
                if (CurrentMyTrack == null)
                    return _currentMapData;
                else
                    return CurrentMyTrack.MapData; 
            }
            protected set
            {
                _currentMapData = value;
            } 
        }

        /// <summary>
        /// Reads the backing field directly, bypassing the getter's preference for the loaded
        /// track.
        /// </summary>
        private int MapValue { get { return _currentMapData.TrackValue; } }
        
        #region Unity methods

        private void Awake()
        {
        }

        #endregion

        #region Main methods

        public void Refresh(int slot)
        {
            // Clearing previousUserId makes the next comparison differ, so SetMyTrackData fetches
            // again. For example, a stored "u1" becomes empty, and "u1" != "" triggers GetMyTrack.
            // An empty user id would not trigger a fetch.
            var userId = previousUserId;
            previousUserId = string.Empty;
            SetMyTrackData(userId, slot);
        }

        public override void SetMyTrackData(string userId, int slot)
        {
            // CheckTimer may null previousUserId once the lock time has elapsed, which also forces
            // the fetch below.
            CheckTimer();
            _prizeAvailable = false;

            if (userId != previousUserId)
            {
                RaceCentralClient.PlayerApi.GetMyTrack(userId, slot, GetMyTrackDataCallback);
                // The loading state also hides the status container and header until the callback
                // draws the slot.
                ToggleLoadingState(true);
            }
            else
            {
                if (CurrentMyTrack != null)
                    SetMyTrackUI(CurrentMyTrack.MapData);
                else
                    SetMyTrackUI(null);
            }

            previousUserId = userId;
            currentSlot = slot;
        }

        #endregion

        #region Event handlers

        private void GetMyTrackDataCallback(Result<MyTrack> result)
        {
            if (result.Success)
            {
                lastRefreshed = DateTime.Now;
                CurrentMyTrack = result.Data;

                // If the slot was deactivated while waiting, the data is kept but not drawn until
                // the next SetMyTrackData call.
                if(gameObject.activeSelf)
                    SetMyTrackUI(result.Data.MapData);
            }
            else
            {
                // A failed request clears the track, so the slot falls back to local editor data
                // or Empty.
                CurrentMyTrack = null;

                if (gameObject.activeSelf)
                    SetMyTrackUI(null);
            }
        }

        void LockTimeOverHandler()
        {
            // Same refetch as Refresh, but for the slot last shown. It is triggered when the
            // status container reports that the lock time ran out.
            var userId = previousUserId;
            previousUserId = string.Empty;
            SetMyTrackData(userId, currentSlot);
        }

        #endregion

        #region Unity methods

        void OnEnable()
        {
            StatusContainer.OnLockTimeOver += LockTimeOverHandler;
        }

        void OnDisable()
        {
            StatusContainer.OnLockTimeOver -= LockTimeOverHandler;
        }

        #endregion

        #region Util methods

        protected override void SetMyTrackUI(MapData data)
        {
            ToggleLoadingState(false);

            // Every optional panel is hidden first, and ToggleSlotState then turns on only what
            // the chosen state needs.
            EmptyContainer.SetActive(false);
            PreviewContainer.SetActive(false);
            StatusContainer.gameObject.SetActive(false);
            ClaimContainer.gameObject.SetActive(false);
            BuildButton.gameObject.SetActive(false);
            PlayButton.gameObject.SetActive(false);
            InfoButton.gameObject.SetActive(false);
            NotificationIcon.gameObject.SetActive(false);

            // A locally saved editor map for this slot takes precedence over server data, so the
            // slot shows as NotReleased.
            EditorMapData editorData = DataUtils.LoadEditorMapData(currentSlot);
            if (editorData != null)
            {
                CurrentMapData = editorData.GetMapData();
                Debug.Log("TrackValue " + CurrentSlot + ": " + CurrentMapData.TrackValue);
                ToggleSlotState(SlotType.NotReleased);
            }
            else if (data != null)
            {
                Achievements.TryUpdateTrackAchievements();

                CurrentMapData = data;
                Debug.Log("TrackValue " + CurrentSlot + ": " + CurrentMapData.TrackValue);
                // No LockTime means NotReleased and a positive one means Locked. Zero or negative
                // means Published, unless a local editor map exists for the track's slot.
                if (data.LockTime != null)
                {
                    if (data.LockTime.Value.TotalSeconds > 0)
                    {
                        ToggleSlotState(SlotType.Locked);
                    }
                    else
                    {
                        EditorMapData editorMapData = DataUtils.LoadEditorMapData(CurrentMyTrack.Slot);
                        if(editorMapData != null)
                        {
                            ToggleSlotState(SlotType.NotReleased);
                        }
                        else
                        {
                            ToggleSlotState(SlotType.Published);
                        }
                        
                    }
                }
                else
                {
                    ToggleSlotState(SlotType.NotReleased);
                }
            }
            else
            {
                CurrentMapData = null;
                ToggleSlotState(SlotType.Empty);
            }

            // The preview is drawn after the state is set and only when map data exists, so Empty
            // slots get no preview.
            MapPreviewManager mapPreviewManager = PreviewContainer.GetComponentInChildren<MapPreviewManager>();
            if (mapPreviewManager != null && CurrentMapData != null)
            {
                mapPreviewManager.SetMapPreview(CurrentMapData, MapPreviewImage);
            }
        }

        /// <summary>
        /// Handles the four own-track states. Online and UnderConstruction match no case, so only
        /// CurrentSlotType is updated for them.
        /// </summary>
        protected override void ToggleSlotState(SlotType slotType)
        {
            switch (slotType)
            {
                case SlotType.Empty:

                    BuildButton.gameObject.SetActive(true);
                    BuildButton.interactable = true;
                    EditButton.gameObject.SetActive(false);
                    EditButton.interactable = false;

                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.Empty");
                    StatusImage.sprite = OfflineSprite;
                    TrackSurfaceImage.gameObject.SetActive(false);

                    EmptyContainer.SetActive(true);

                    TrackLockedImage.gameObject.SetActive(false);

                    PlayButton.interactable = false;
                    PlayButton.gameObject.SetActive(false);
                    break;
                case SlotType.Locked:

                    // Locked still allows playing, but the edit button is shown disabled and the
                    // lock image appears.
                    PlayButton.gameObject.SetActive(true);
                    PlayButton.interactable = true;

                    BuildButton.gameObject.SetActive(false);
                    BuildButton.interactable = false;
                    EditButton.gameObject.SetActive(true);
                    EditButton.interactable = false;

                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.Online");
                    StatusImage.sprite = OnlineSprite;
                    TrackSurfaceImage.gameObject.SetActive(true);
                    TrackSurfaceImage.sprite = GetTrackTypePreview(CurrentMapData.TypeCharacters);
                    TrackSurfaceImage.SetNativeSize();

                    PreviewContainer.SetActive(true);
                    StatusContainer.gameObject.SetActive(true);
                    // Both containers read CurrentMyTrack, which is set whenever this state is
                    // reached from server data.
                    StatusContainer.Initialize(CurrentMyTrack);

                    ClaimContainer.gameObject.SetActive(true);
                    ClaimContainer.Initialize(CurrentMyTrack);

                    TrackLockedImage.gameObject.SetActive(true);
                    break;
                case SlotType.Published:

                    BuildButton.gameObject.SetActive(false);
                    BuildButton.interactable = false;
                    EditButton.gameObject.SetActive(true);
                    EditButton.interactable = true;

                    // Compares league tiers, not raw points. A target tier below the player's
                    // current tier lights the notification icon and marks a prize for the build
                    // event.
                    if (PlayerProgression.GetLeagueType(CurrentMyTrack.TargetTimeLeaguePoints) < PlayerProgression.GetLeagueType(PlayerProgression.LeaguePoints))
                    {
                        NotificationIcon.gameObject.SetActive(true);
                        _prizeAvailable = true;
                    }

                    PlayButton.gameObject.SetActive(true);
                    PlayButton.interactable = true;

                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.Online");
                    StatusImage.sprite = OnlineSprite;
                    TrackSurfaceImage.gameObject.SetActive(true);
                    TrackSurfaceImage.sprite = GetTrackTypePreview(CurrentMapData.TypeCharacters);
                    TrackSurfaceImage.SetNativeSize();

                    PreviewContainer.SetActive(true);
                    StatusContainer.gameObject.SetActive(true);
                    StatusContainer.Initialize(CurrentMyTrack);

                    ClaimContainer.gameObject.SetActive(true);
                    ClaimContainer.Initialize(CurrentMyTrack);

                    TrackLockedImage.gameObject.SetActive(false);

                    Debug.Log("Slot " + currentSlot + ": " + CurrentMyTrack.MapData.Id);

                    break;
                case SlotType.NotReleased:

                    // Unreleased tracks cannot be played but stay editable and show as offline.
                    PlayButton.interactable = false;
                    PlayButton.gameObject.SetActive(false);

                    BuildButton.gameObject.SetActive(false);
                    BuildButton.interactable = false;
                    EditButton.gameObject.SetActive(true);
                    EditButton.interactable = true;

                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.Offline");
                    StatusImage.sprite = OfflineSprite;

                    TrackSurfaceImage.gameObject.SetActive(true);
                    TrackSurfaceImage.sprite = GetTrackTypePreview(CurrentMapData.TypeCharacters);
                    TrackSurfaceImage.SetNativeSize();

                    TrackLockedImage.gameObject.SetActive(false);

                    PreviewContainer.SetActive(true);
                    break;
            }

            // Recorded after the switch for every value, including values that have no case.
            CurrentSlotType = slotType;
        }

        protected override void ToggleLoadingState(bool value)
        {
            // Adds the status container and header to the base toggle; both are hidden while
            // loading and shown afterwards.
            base.ToggleLoadingState(value);
            StatusContainer.gameObject.SetActive(!value);
            HeaderContainer.SetActive(!value);
        }
        #endregion

        public void ClearData()
        {
            CurrentMyTrack = null;
            // The setter only clears the backing field. Because CurrentMyTrack is nulled first,
            // the getter then returns null.
            CurrentMapData = null;
        }

        public void UI_OnBuildButtonUiClicked()
        {
            if (OnBuildButtonClicked != null)
            {
                // Raised only when there are subscribers, since invoking an event with none would
                // throw.
                OnBuildButtonClicked(this, _prizeAvailable);
            }
        }

        public override void UI_InfoButtonUiClicked()
        {
            // Passes true where the public slot passes false for the same dialog.
            UIDialogManager.instance.ToggleTrackInfo(CurrentMyTrack.MapData.Id, true);
        }

        public override void UI_OnPlayButtonUiClicked()
        {
            // Starts the track directly with 0, instead of raising OnPlayButtonClicked with 1 as
            // the base class does.
            UIManager.instance.StartMyTrack(CurrentMapData, 0);
        }
    }
}
