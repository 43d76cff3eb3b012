/*
 * Runs the track editor's overlay UI: it shows and hides the dialogs, the buy-piece menu and the
 * theme menu behind a shared mask, and passes track work to the TrackEditorManager singleton.
 * Dialog state lives in the Dialogs list, the isDialogOpen flag and the Mask object, and every
 * open or close path sets the mask to match. Leaving the editor saves the track, writes the next
 * window and scene into GameManager, and then starts the scene transition. RefreshTrackValue
 * copies the editor's track arrays into GameManager.SendTrackValues and shows the resulting lap
 * count and value bar.
 */
using Bellaria.AdsSystem;
using Bellaria.GameServices;
using Bellaria.Localization;
using RaceCentral.Trackeditor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class TrackEditorUIManager : BaseUIManager
    {
        private static TrackEditorUIManager _instance;


        /// <summary>
        /// Finds the instance in the scene lazily on first use and caches it. Because Unity
        /// overloads == for destroyed objects, a destroyed instance is looked up again.
        /// </summary>
        public static TrackEditorUIManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrackEditorUIManager>();
                }
                return _instance;
            }
        }

        // --- Properties ---
        public List<GameObject> Dialogs;

       // --- Trackpiece Menu ---
        public TrackpieceBuyHandler BuyTrackpieceMenu;
        public GameObject ThemeMenu;

       // --- Other ---
        public Button TrackSettingsButton, SaveMenuButton, MainMenuButton, ThemeButton, EraserButton;
        public GameObject Mask;
        
        public bool isDialogOpen;

       // --- Transactions ---
        public TrackValueContainer TrackValueContainer;
        public Text LapsText;

       // --- Methods ---
        protected override void Start()
        {
            base.Start();
            TransitionManager.instance.OpenScene();
        }

        void OnEnable()
        {
            // TrackEditorManager.instance must already exist when this component is enabled. The
            // subscription is removed in OnDisable, so a disabled manager leaves no handler on the
            // static event.
            MyTrackSlot.OnBuildButtonClicked += TrackEditorManager.instance.LoadTrack;
        }

        void OnDisable()
        {
            MyTrackSlot.OnBuildButtonClicked -= TrackEditorManager.instance.LoadTrack;
        }

        /// <summary>
        /// Opening a dialog shows the mask, activates the requested dialog and hides any other
        /// active dialog in Dialogs, so at most one listed dialog is visible. If the dialog is not
        /// in Dialogs, only the mask appears.
        /// </summary>
        public void ToggleDialog(GameObject paramDialog)
        {
            if (!paramDialog.activeSelf)
            {
                ToggleMask(true);
                foreach (GameObject tempDialog in Dialogs)
                {
                    if (tempDialog == paramDialog)
                    {
                        tempDialog.SetActive(true);
                        isDialogOpen = true;
                    }
                    else
                    {
                        if (tempDialog.activeSelf)
                        {
                            tempDialog.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // The closing branch hides only this dialog and the mask. It does not change
                // isDialogOpen.
                ToggleMask(false);
                paramDialog.gameObject.SetActive(false);
            }
        }

        public void BackToMenu()
        {
            // closingScene is set before SaveTrack, so the save already runs with the flag set.
            TrackEditorManager.instance.closingScene = true;
            TrackEditorManager.instance.SaveTrack();

            GameManager.CurrentTrackId = "0";

            // PreviousWindow must be copied before CurrentWindow is overwritten, and NextScene
            // must be set before CloseScene starts the transition.
            GameManager.PreviousWindow = GameManager.CurrentWindow;
            GameManager.CurrentWindow = Enums.Window.MainMenu;
            GameManager.NextScene = Enums.Scene.MenuScene;
            TransitionManager.instance.CloseScene();
            GameManager.saveTime = false;
        }

        public void BackToMenuButton()
        {
            BackToMenu();
        }

        public void Confirm(Enums.Popup type, global::System.Action callback, string text)
        {
            // Shows a popup with an empty title that hands the callback to PopupManager.
            PopupManager.ShowCustomPopup(string.Empty, text, type, callback);
        }

        public void SetCorrectAction(int dialogType)
        {
            // Only dialogType 0 does anything: it shows a confirmation popup with BackToMenu as
            // its callback. Every other value returns with no effect.
            switch (dialogType)
            {
                case 0:
                    Confirm(Enums.Popup.Confirmation, BackToMenu, BellariaLanguageManager.GetText("PopUp.TrackEditor.BackToMenu"));
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                default:
                    break;
            }
        }

        public void CloseAllDialogs()
        {
            for (int i = 0; i < Dialogs.Count; i++)
            {
                Dialogs[i].SetActive(false);
            }

            ToggleMask(false);
            isDialogOpen = false;
        }

        public void ChangeThemeButton(int paramType)
        {
            // A real theme change on a track that already holds blocks needs confirmation.
            // Accepting applies the theme, and declining closes all dialogs. A change on a track
            // with no blocks applies at once, and picking the current theme just closes the
            // dialogs.
            if (TrackEditorManager.instance.selectedBlock_type != paramType && trackChecker.instance.IsTrackBlocks(TrackEditorManager.instance.track, TrackEditorManager.instance.track_block_type))
            {
                PopupManager.ShowConfirmation(string.Empty, BellariaLanguageManager.GetText("PopUp.TrackEditor.ThemeChangeConfirm"), PopupType.Question, () =>
                {
                    TrackEditorManager.instance.ChangeTheme(paramType, true);
                }, () =>
                {
                    instance.CloseAllDialogs();
                });
            }
            else if (TrackEditorManager.instance.selectedBlock_type != paramType)
            {
                TrackEditorManager.instance.ChangeTheme(paramType, true);
            }
            else
            {
                instance.CloseAllDialogs();
            }

            // This check runs on every call, whichever theme branch ran, and before any popup is
            // answered. It starts the track-editor tutorial only while both TrackEditorDone and
            // SingleStep are 0.
            if (TutorialManager.instance != null && TutorialManager.TrackEditorDone == 0)
            {
                TutorialManager.CurrentSingleTutorialStage = TutorialManager.SingleTutorialStages.TrackEditor;
                if (TutorialManager.SingleStep == 0)
                {
                    TutorialManager.instance.StartSingleTutorial(TutorialManager.SingleTutorialStages.TrackEditor);
                }
            }
        }

        public void TestTrackButton(bool publish)
        {
            TrackEditorManager.instance.TestTrack();
        }

        /// <summary>
        /// isInteractable sets the mask's child Button, so ToggleChangeThemeMenu can keep the mask
        /// visible without letting it be clicked.
        /// </summary>
        void ToggleMask(bool paramOpen, bool isInteractable = true)
        {
            Mask.SetActive(paramOpen);
            Mask.GetComponentInChildren<Button>().interactable = isInteractable;
        }

        public void BuySelectedBlockPopUp(int paramBlock, int paramPlace, Quaternion paramRotation)
        {
            // The block is stored on TrackEditorManager, while its place and rotation go to the
            // buy menu, before the menu opens.
            TrackEditorManager.instance.selectedBlock = paramBlock;
            BuyTrackpieceMenu.BlockPlace = paramPlace;
            BuyTrackpieceMenu.BlockRotation = paramRotation;
            
            ToggleBuyPieceMenu(true);
            Mask.SetActive(true);
        }

        public void ShowAd()
        {
            // Searches the scene for AdsSystem on each call.
            FindObjectOfType<AdsSystem>().ShowRewardedAd();
        }

        public void ToggleBuyPieceMenu(bool paramValue)
        {
            isDialogOpen = paramValue;
            BuyTrackpieceMenu.gameObject.SetActive(paramValue);
            ToggleMask(paramValue);
        }

        public void ToggleChangeThemeMenu(bool paramValue)
        {
            isDialogOpen = paramValue;
            ThemeMenu.SetActive(paramValue);
            // Passes false so the mask's button stays non-interactable while the theme menu is
            // open.
            ToggleMask(paramValue, false);
        }

        public void RefreshTrackValue()
        {
            // The four arrays are assigned before the laps and value are read, so both reads see
            // the editor's current track data.
            GameManager.SendTrackValues.TrackBlocks = TrackEditorManager.instance.track;
            GameManager.SendTrackValues.TrackRotations = TrackEditorManager.instance.track_rotate;
            GameManager.SendTrackValues.TrackTypes = TrackEditorManager.instance.track_block_type;
            GameManager.SendTrackValues.TrackSpecials = TrackEditorManager.instance.track_block_Specials;

            LapsText.text = GameManager.SendTrackValues.GetTrackLaps.ToString();

            TrackValueContainer.SetTrackValueBar(GameManager.SendTrackValues.TrackValue, GameManager.SendTrackValues.TrackValueCards);
        }
    }
}
