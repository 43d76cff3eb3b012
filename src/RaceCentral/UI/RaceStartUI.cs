/*
 * Sets up the race start screen for the current game mode. OnEnable first hides all six start
 * panels. For MyTracks, Cup, Tour, TrackSend and Event, it sets the mode title sprite and plays
 * the start screen animation. It then activates the one panel that matches the mode, and that
 * panel's own OnEnable does the loading. Every mode except Tutorial and Boss switches from the
 * play camera to the tracking camera. Event and Cup hide the tap-to-start button. Any mode not
 * listed shows that button and opens no panel.
 */
using UnityEngine;
using UnityEngine.UI;


namespace RaceCentral.UI
{
    public class RaceStartUI : MonoBehaviour
    {
        [Header("Race Start UI elements")]
        public GameObject TapToStartButtonText;
        public Image ModeTitleImage;
        public Sprite TourTitleSprite;
        public Sprite CupTitleSprite;
        public Sprite EventTitleSprite;
        public Sprite TrackPublishSprite;
        public Sprite MyTrackSprite;

        [Header("StartPanels")]
        public GameObject TrackSendPanel;
        public GameObject EventStartPanel;
        public GameObject CupStartPanel;
        public GameObject TourStartPanel;
        public GameObject BossStartPanel;
        public GameObject MyTracksPanel;

        /// <summary>
        /// Deactivating every panel first means that activating one below always fires its OnEnable
        /// again; SetActive(true) on an object that is already active would not.
        /// </summary>
        private void InitRaceStartUI()
        {
            TrackSendPanel.SetActive(false);
            EventStartPanel.SetActive(false);
            CupStartPanel.SetActive(false);
            TourStartPanel.SetActive(false);
            BossStartPanel.SetActive(false);
            MyTracksPanel.SetActive(false);

            switch (GameManager.CurrentGameMode)
            {
                case Enums.GameModes.MyTracks:
                    ModeTitleImage.sprite = MyTrackSprite;
                    // The Image is resized to the new sprite's own pixel size, since the title
                    // sprites can differ in size.
                    ModeTitleImage.SetNativeSize();
                    InGameUIManager.instance.AnimationHandler.AnimateRaceStartScreen();
                    break;
                case Enums.GameModes.Cup:
                    ModeTitleImage.sprite = CupTitleSprite;
                    ModeTitleImage.SetNativeSize();
                    InGameUIManager.instance.AnimationHandler.AnimateRaceStartScreen();
                    break;
                case Enums.GameModes.Tour:
                    ModeTitleImage.sprite = TourTitleSprite;
                    ModeTitleImage.SetNativeSize();
                    InGameUIManager.instance.AnimationHandler.AnimateRaceStartScreen();
                    break;
                case Enums.GameModes.TrackSend:
                    ModeTitleImage.sprite = TrackPublishSprite;
                    ModeTitleImage.SetNativeSize();
                    InGameUIManager.instance.AnimationHandler.AnimateRaceStartScreen();
                    break;
                case Enums.GameModes.Event:
                    ModeTitleImage.sprite = EventTitleSprite;
                    ModeTitleImage.SetNativeSize();
                    InGameUIManager.instance.AnimationHandler.AnimateRaceStartScreen();
                    break;
                // Tutorial, Boss and unlisted modes leave the title image as it was and play no
                // start screen animation.
                case Enums.GameModes.Tutorial:
                    break;
                case Enums.GameModes.Boss:
                    break;
                default:
                    break;
            }
        }

        private void OnEnable()
        {
            // This must run before the panel is activated below, or a panel left active from an
            // earlier race would not reload.
            InitRaceStartUI();

            if (GameManager.CurrentGameMode == Enums.GameModes.Tour)
            {
                OpenTrackingCamera();
                TourStartPanel.SetActive(true);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.TrackSend)
            {
                OpenTrackingCamera();
                TrackSendPanel.SetActive(true);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Event)
            {
                OpenTrackingCamera();
                EventStartPanel.SetActive(true);
                InGameUIManager.instance.TapToStartButton.SetActive(false);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Cup)
            {
                OpenTrackingCamera();
                CupStartPanel.SetActive(true);
                InGameUIManager.instance.TapToStartButton.SetActive(false);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Tutorial)
            {
                // The forced tutorial moves on only when a TutorialManager exists and its stage is
                // GameStart. Tutorial then shares BossStartPanel with Boss mode.
                if (TutorialManager.instance != null && TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.GameStart)
                    TutorialManager.instance.ProgressForcedTutorial();
                BossStartPanel.SetActive(true);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.Boss)
            {
                BossStartPanel.SetActive(true);
            }
            else if (GameManager.CurrentGameMode == Enums.GameModes.MyTracks)
            {
                OpenTrackingCamera();
                MyTracksPanel.SetActive(true);
            }
            else
            {
                // An unlisted mode gets the tracking camera and the tap-to-start button, but no
                // start panel.
                OpenTrackingCamera();
                InGameUIManager.instance.TapToStartButton.SetActive(true);
            }
        }

        private void OpenTrackingCamera()
        {
            // The play camera is turned off and the tracking camera turned on, so only one of them
            // renders the start screen.
            InGameUIManager.instance.PlayCamera.enabled = false;
            InGameUIManager.instance.TrackingCamera.enabled = true;
        }
    }
}
