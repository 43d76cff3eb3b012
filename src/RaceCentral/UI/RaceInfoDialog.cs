/*
 * Shows the details of one selected track: a preview object built for the map, the creator's
 * avatar and nickname, a track type icon and, in tour mode, the player's tier and a premium
 * border. Initialize is the entry point. It keeps the last preview in _cachedMapPreview, so
 * opening again with the same map Id does not clear the leaderboard score flags, and ResetDialog
 * drops that cache. SelectTrack publishes the track Id through GameManager.CurrentTrackId, while
 * the leaderboard toggle loads scores for the cached map Id. The race button opens the event flow
 * in event mode and the garage otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;
using Bellaria.Facebook;

namespace RaceCentral.UI
{
    public class RaceInfoDialog : BaseMenuDialog
    {
        /// <summary>
        /// These type codes are compared with the entries of the comma-separated type list in
        /// SetTrackTypePreview. There is no code 2, so such entries are passed over.
        /// </summary>
        private const int TRACK_TYPE_TARMAC = 0;
        private const int TRACK_TYPE_GRAVEL = 1;
        private const int TRACK_TYPE_GRAVEYARD = 3;
        private const int TRACK_TYPE_SNOW = 4;

        public Sprite NormalBorder;
        public Sprite PremiumBorder;
        public Image Badge;
        public GameObject PlayButton;

        [Header("Map Preview")]
        public GameObject OnlinePreview;
        public RectTransform MapPreviewRect;

        [Header("Track Info Tour")]
        public Image Avatar;
        public Text TrackCreatorNameText;
        public Sprite[] TrackTypes;
        public Image TrackType;
        public Image TrackTierImage;
        public Sprite[] TierSprites;


        [Header("Track Leaderboard")]
        public RaceInfoLeaderboards LeaderboardUI;
        public List<BaseTab> Tabs;
        public GameObject GlobalTabButton;
        public GameObject FriendTabButton;
        
        public GameObject LeaderboardPanel;
        public Button LeaderboardButton;
        public Sprite LbButtonSpritePressed;
        public Sprite LbButtonSprite;

        public GameObject ScoreLoadingIcon;
        public GameObject FacebookButton;
        
        /// <summary>
        /// _mapPreview is the preview being shown, and _cachedMapPreview is the one Initialize
        /// compares new calls against. Both are set together and cleared together by ResetDialog.
        /// </summary>
        private MapPreview _mapPreview;
        private MapData _mapData;
        private MapPreview _cachedMapPreview;
        
        /// <summary>
        /// Closing the dialog also hides the leaderboard and clears the map selection in the career
        /// menu, so the next opening starts with the leaderboard closed.
        /// </summary>
        void OnDisable()
        {
            if (LeaderboardPanel.activeSelf)
                LeaderboardPanel.SetActive(false);
            
            UIManager.instance.GetMenu<CareerMenu>().UnselectAllMapItems();
        }
        
        void OnEnable()
        {
        }

        /// <summary>
        /// Forgets the cached preview, so the next Initialize takes the first branch and clears the
        /// preview objects and score flags even for the same map.
        /// </summary>
        public void ResetDialog()
        {
            _cachedMapPreview = null;
            _mapPreview = null;
            
            LeaderboardUI.ClearScoreFlags();
        }

        public void Initialize(MapPreview mapPreview, bool premium = false)
        {
            // Unity defers Destroy to the end of the frame, so childCount stays fixed while this
            // loop runs and every old preview child is visited.
            if (_cachedMapPreview == null)
            {
                for (int i = 0; i < MapPreviewRect.childCount; i++)
                {
                    Destroy(MapPreviewRect.GetChild(i).gameObject);
                }
                
                LeaderboardUI.ClearScoreFlags();
                
                _mapPreview = mapPreview;
                _cachedMapPreview = mapPreview;

                SelectTrack(_mapPreview);
            }
            else
            {
                // For a different map Id, the old preview objects and score flags are cleared. For
                // the same Id, the passed preview is not stored and the cached one stays in use,
                // yet SelectTrack still runs.
                if (mapPreview.MapData.Id != _cachedMapPreview.MapData.Id)
                {
                    for (int i = 0; i < MapPreviewRect.childCount; i++)
                    {
                        Destroy(MapPreviewRect.GetChild(i).gameObject);
                    }

                    _mapPreview = mapPreview;
                    _cachedMapPreview = mapPreview;
                    
                    LeaderboardUI.ClearScoreFlags();
                }
                
                SelectTrack(_mapPreview);
            }

            // Each call resets the border, badge and tier image first. Only tour mode with premium
            // set turns the premium look back on, and SetMapInfo enables the tier image again when
            // a tier exists.
            LeaderboardPanel.SetActive(false);

            transform.FindChild("TrackInfoPanel").GetComponent<Image>().sprite = NormalBorder;
            Badge.gameObject.SetActive(false);
            
            TrackTierImage.enabled = false;
            
            switch (GameManager.CurrentGameMode) 
            {
                case Enums.GameModes.Tour:
                    if (premium)
                    {
                        transform.FindChild("TrackInfoPanel").GetComponent<Image>().sprite = PremiumBorder;   
                        Badge.gameObject.SetActive(true);  
                    }
                    break;
            }

            

            SetMapInfo(_mapPreview);
        }
        
        /// <summary>
        /// Stores the map's Id in the shared GameManager.CurrentTrackId and then builds the preview
        /// from _mapPreview, not from the argument, so _mapPreview must already be set.
        /// </summary>
        public void SelectTrack(MapPreview mapPreview)
        {
            GameManager.CurrentTrackId = mapPreview.MapData.Id;
            
            CreateMapPreview();
        }

        private void SetMapInfo(MapPreview mapPreview)
        {
            SetTrackTypePreview(mapPreview.MapData.TypeCharacters, TrackType);
            
            // The returned sprite is shown at once. If GetPlayerAvatar later invokes
            // TrackCreatorAvatarCallback, that callback overwrites it.
            Avatar.sprite = AvatarManager.instance.GetPlayerAvatar(mapPreview.Creator.AvatarCode, mapPreview.Creator.FacebookId, 80, TrackCreatorAvatarCallback);
            TrackCreatorNameText.text = mapPreview.Creator.Nickname;

            switch (GameManager.CurrentGameMode) 
            {
                case Enums.GameModes.Tour:
                    // Tour mode looks the track up again in OnlineTrackHandler and uses its
                    // PlayerTier as an index into TierSprites. A track without a tier leaves the
                    // tier image hidden.
                    var tier = OnlineTrackHandler.instance.GetMapPreviewWithID(mapPreview.MapData.Id);
                    
                    if (tier.PlayerTier != null)
                    {
                        TrackTierImage.sprite = TierSprites[(int) tier.PlayerTier];
                        TrackTierImage.enabled = true;
                    }
                    break;
            }
        }

        private void TrackCreatorAvatarCallback(Sprite sprite)
        {
            // The Avatar image may be destroyed before the callback arrives, and Unity's
            // overloaded null check skips the assignment in that case.
            if (Avatar != null)
                Avatar.sprite = sprite;
        }

        /// <summary>
        /// Each call adds one preview child under MapPreviewRect, named after the map Id. The
        /// preview is square and sized from the rect's height: a rect of 300 by 200 gives a 200 by
        /// 200 preview, centered with unit scale.
        /// </summary>
        private void CreateMapPreview()
        {
            var preview = Instantiate(OnlinePreview);
            preview.name = _mapPreview.MapData.Id;
            preview.transform.SetParent(MapPreviewRect);
            preview.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            preview.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            preview.GetComponent<RectTransform>().sizeDelta = new Vector2(MapPreviewRect.sizeDelta.y , MapPreviewRect.sizeDelta.y);


            var trackPreviewManager = preview.GetComponent<MapPreviewManager>();

            trackPreviewManager.SetMapPreview(_mapPreview.MapData);

            preview.GetComponent<Image>().enabled = true;
        }
        
        /// <summary>
        /// Parses a comma-separated list of integer codes and copies the first
        /// Track_Block_Type.Length entries into that shared array. Fewer entries throw
        /// IndexOutOfRangeException, and a non-numeric entry throws FormatException.
        /// </summary>
        public void SetTrackTypePreview(string paramTypes, Image targetImage)
        {
            string[] strSplit = paramTypes.Split(','); //Split string by ','
                
            for (int i = 0; i < GameManager.Track_Block_Type.Length; i++) //Assign Track_Block_Type array value from string
            {
                GameManager.Track_Block_Type[i] = int.Parse(strSplit[i]);
            }
                
            //set track type image thingy
            for (int i = 0; i < strSplit.Length; i++)
            {
                if (int.Parse(strSplit[i]) == TRACK_TYPE_TARMAC)
                {
                    targetImage.sprite = TrackTypes[0];
                    break;
                }
                else if (int.Parse(strSplit[i]) == TRACK_TYPE_GRAVEL)
                {
                    targetImage.sprite = TrackTypes[1];
                    break;
                }
                else if (int.Parse(strSplit[i]) == TRACK_TYPE_GRAVEYARD)
                {
                    targetImage.sprite = TrackTypes[2];
                    break;
                }
                else if (int.Parse(strSplit[i]) == TRACK_TYPE_SNOW)
                {
                    targetImage.sprite = TrackTypes[3];
                    break;
                }
            }
        }

        /// <summary>
        /// Toggles the panel. Scores are requested only on opening and for the cached map's Id, so
        /// Initialize must have run first.
        /// </summary>
        public void OnLeaderboardButtonClick()
        {
            if (LeaderboardPanel.activeSelf)
            {
                LeaderboardPanel.SetActive(false);
            }
            else
            {
                LeaderboardPanel.SetActive(true);
                
                LeaderboardUI.Initialize(_cachedMapPreview.MapData.Id);
            }
        }
        
        
        public void OnRaceButtonPressed()
        {
            // During the tour stage of the forced tutorial, starting a race moves the tutorial on
            // before the mode-specific flow opens.
            if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour)
                TutorialManager.instance.ProgressForcedTutorial();
            
            switch (GameManager.CurrentGameMode)
            {
                case Enums.GameModes.Event:

                    EventManager.Instance.OpenEvent();
                    
                    break;
                default:

                    UIManager.instance.ToggleGaragePanel();
                    break;
            }


        }

        public void OnCloseButtonPressed()
        {
			if(TutorialManager.instance != null && TutorialManager.CurrentForcedStage ==  TutorialManager.ForcedTutorialStages.Tour)
			{
				TutorialManager.instance.ResetStep(1); 		// added to skip tour intro's race intro dialog when back is pressed by testers
				TutorialManager.instance.ProgressForcedTutorial ();
			}
			
            UIManager.instance.GetMenu<CareerMenu>().CloseRaceInfoDialog();
        }

        public void OnTrackCreatorAvatarClicked()
        {
            // Opens the player card for the creator of the cached preview, then empties the league
            // score list items in that card's league tab.
            UIDialogManager.instance.TogglePlayerCard(_cachedMapPreview.Creator.Id);
            UIDialogManager.instance.GetDialog<PlayerCardDialog>().LeagueTab._leagueCardUI.LeagueScoreList.ClearAndDestroyListItems();
        }

        public void CheckTutorial()
        {
            // Advances the tutorial in the same way as the race button, without starting a race.
            if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.Tour)
                TutorialManager.instance.ProgressForcedTutorial();
        }
        
    }
}
