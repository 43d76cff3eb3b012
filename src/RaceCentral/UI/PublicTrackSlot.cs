/*
 * Displays one track slot of another user. SetMyTrackData fetches the slot's public track when the
 * user changes or the lock time has run out, and otherwise redraws from the cached track. The
 * callback stores the result and timestamp, then SetMyTrackUI resets the panels and picks Online
 * or UnderConstruction. ToggleSlotState turns that state into status text, sprites and buttons.
 * Subclasses override the data, UI and state methods and reuse the surface-sprite lookup and the
 * timer check.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

namespace RaceCentral.UI
{
    public class PublicTrackSlot : MonoBehaviour
    {
        /// <summary>
        /// Surface codes found in a map's comma-separated TypeCharacters; code 2 has no sprite
        /// here.
        /// </summary>
        const int TRACK_TYPE_TARMAC = 0;
        const int TRACK_TYPE_GRAVEL = 1;
        const int TRACK_TYPE_GRAVEYARD = 3;
        const int TRACK_TYPE_SNOW = 4;

        public delegate void PlayButtonEventHandler(MapData mapData, int price);
        public static event PlayButtonEventHandler OnPlayButtonClicked;

        /// <summary>
        /// This class handles Online and UnderConstruction, and the own-track subclass handles the
        /// remaining states.
        /// </summary>
        public enum SlotType
        {
            Online,
            UnderConstruction,
            Locked,
            Published,
            NotReleased,
            Empty
        }

        public TranslatableItem StatusText;
        public Image MapPreviewImage;

        /// <summary>
        /// Time of the last successful fetch; CheckTimer adds LockTime to it.
        /// </summary>
        protected DateTime lastRefreshed;
        /// <summary>
        /// User id of the last request. A changed or cleared value makes SetMyTrackData fetch
        /// again.
        /// </summary>
        protected string previousUserId = string.Empty;
        public BaseMyTrack CurrentMyTrack { get; protected set; }
        /// <summary>
        /// Stays -1 until SetMyTrackData first assigns a slot.
        /// </summary>
        protected int currentSlot = -1;
        
        public int CurrentSlot { get { return currentSlot; } }

        public SlotType CurrentSlotType { get; protected set; }

        public Button PlayButton;
        public Button InfoButton;

        [Header("Containers")]
        public GameObject HeaderContainer;
        public GameObject EmptyContainer;
        public GameObject PreviewContainer;
        public GameObject ButtonContainer;
        public LoadingIcon LoadingIcon;

        [Header("Status sprites")]
        public Image StatusImage;
        public Image TrackSurfaceImage;
        public Image TrackLockedImage;
        public Sprite OnlineSprite;
        public Sprite OfflineSprite;
        public Sprite TrackSurfaceAsphaltSprite;
        public Sprite TrackSurfaceGravelSprite;
        public Sprite TrackSurfaceGraveyardSprite;
        public Sprite TrackSurfaceSnowSprite;

        public virtual void SetMyTrackData(string userId, int slot)
        {
            CheckTimer();

            // previousUserId is updated after the request starts, so repeated calls for the same
            // user reuse the cached track.
            if (userId != previousUserId )
            {
                RaceCentralClient.PlayerApi.GetPublicMyTrack(userId, slot, GetMyTrackDataCallback);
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

        private void GetMyTrackDataCallback(Result<BaseMyTrack> result)
        {
            if (result.Success)
            {
                lastRefreshed = DateTime.Now;
                CurrentMyTrack = result.Data;

                // activeSelf checks only this object, not its parents. An inactive slot keeps the
                // data without redrawing.
                if(gameObject.activeSelf)
                    SetMyTrackUI(result.Data.MapData);
            }
            else
            {
                CurrentMyTrack = null;

                if (gameObject.activeSelf)
                    SetMyTrackUI(null);
            }
        }

        protected virtual void SetMyTrackUI(MapData mapData)
        {
            ToggleLoadingState(false);

            // All panels are hidden first, so switching between states leaves nothing stale on
            // screen.
            HeaderContainer.SetActive(false);
            EmptyContainer.SetActive(false);
            PreviewContainer.SetActive(false);
            PlayButton.gameObject.SetActive(false);
            InfoButton.gameObject.SetActive(false);

            if (mapData != null)
            {
                MapPreviewManager mapPreviewManager = PreviewContainer.GetComponentInChildren<MapPreviewManager>();
                if (mapPreviewManager != null && mapData != null)
                {
                    mapPreviewManager.SetMapPreview(mapData, MapPreviewImage);
                }

                // Online reads CurrentMyTrack rather than mapData. The two match because both come
                // from the same fetched track.
                ToggleSlotState(SlotType.Online);
            }
            else
            {
                ToggleSlotState(SlotType.UnderConstruction);
            }
        }

        protected virtual void ToggleSlotState(SlotType slotType)
        {
            switch (slotType)
            {
                case SlotType.UnderConstruction:
                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.UnderConstruction");
                    StatusImage.sprite = OfflineSprite;
                    TrackSurfaceImage.gameObject.SetActive(false);
                    EmptyContainer.SetActive(false);
                    PlayButton.gameObject.SetActive(false);

                    break;
                case SlotType.Online:
                    StatusText.ChangeDefaultKey("UI.MyTracksMenu.Online");
                    PreviewContainer.SetActive(true);
                    StatusImage.sprite = OnlineSprite;
                    PlayButton.gameObject.SetActive(true);
                    TrackSurfaceImage.gameObject.SetActive(true);
                    TrackSurfaceImage.sprite = GetTrackTypePreview(CurrentMyTrack.MapData.TypeCharacters);
                    TrackSurfaceImage.SetNativeSize();
                    break;
            }

            CurrentSlotType = slotType;
        }

        protected virtual void ToggleLoadingState(bool value)
        {
            // While loading, the preview and buttons hide and the spinner shows; passing false
            // reverses each.
            PreviewContainer.SetActive(!value);
            ButtonContainer.SetActive(!value);
            LoadingIcon.gameObject.SetActive(value);             
        }

        public virtual void UI_OnPlayButtonUiClicked()
        {
            if (OnPlayButtonClicked != null)
            {
                // The base class passes 1 as the price for playing another user's track.
                OnPlayButtonClicked(CurrentMyTrack.MapData, 1);
            }
        }

        public virtual void UI_InfoButtonUiClicked()
        {
            UIDialogManager.instance.ToggleTrackInfo(CurrentMyTrack.MapData.Id, false);
        }

        protected void CheckTimer()
        {
            if (CurrentMyTrack != null && CurrentMyTrack.MapData != null && CurrentMyTrack.MapData.LockTime.HasValue)
            {
                // Elapsed lock time forces a refetch. For example, a track fetched 10 minutes ago
                // with a 5-minute LockTime has a sum in the past, so previousUserId is nulled.
                if (lastRefreshed + CurrentMyTrack.MapData.LockTime.Value < DateTime.Now)
                {
                    previousUserId = null;
                }
            }
        }

        public Sprite GetTrackTypePreview(string paramTypes)
        {
            Sprite returnSprite = null;
            // The first recognised code wins: "2,1" skips 2 and returns the gravel sprite. If no
            // code matches, the result is null, and a non-numeric entry throws FormatException.
            string[] types = paramTypes.Split(new char[] { ',' });
            for (int i = 0; i < types.Length; i++)
            {
                if (int.Parse(types[i]) == TRACK_TYPE_TARMAC)
                {
                    returnSprite = TrackSurfaceAsphaltSprite;
                    break;
                }
                else if (int.Parse(types[i]) == TRACK_TYPE_GRAVEL)
                {
                    returnSprite = TrackSurfaceGravelSprite;
                    break;
                }
                else if (int.Parse(types[i]) == TRACK_TYPE_GRAVEYARD)
                {
                    returnSprite = TrackSurfaceGraveyardSprite;
                    break;
                }
                else if (int.Parse(types[i]) == TRACK_TYPE_SNOW)
                {
                    returnSprite = TrackSurfaceSnowSprite;
                    break;
                }
            }

            return returnSprite;
        }
    }
}
