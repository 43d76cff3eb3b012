/*
 * Drives modal popups from one scene object. Each static Show method finds the instance and picks
 * the entry in Popups whose Popup component has the requested type. It then sets that popup's
 * text, icon and size, and activates it together with the mask button. Only one window and one
 * pair of yes/no callbacks are tracked, so opening another popup replaces both. HandleButtons
 * resets the navigation mode, closes the tracked window and runs the matching callback.
 */
using Bellaria.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI {
    using System = global::System;
    /// <summary>
    /// A plain holder for a button's label and its four state sprites.
    /// </summary>
    public class CustomButton {
        public string Text;
        public Sprite DefaultSprite;
        public Sprite PressedSprite;
        public Sprite HighlightedSprite;
        public Sprite DisabledSprite;
    }

    public class PopupManager : MonoBehaviour {
        private static PopupManager _instance;
        public GameObject[] Popups;

        public GameObject MaskButton;
        public bool IsPopUpOpen;

        [Header("Icons")]
        public Sprite InformationSprite;

        public Sprite WarningSprite;
        public Sprite ErrorSprite;
        public Sprite QuestionSprite;

        private System.Action confirmationYesCallback;
        private System.Action confirmationNoCallback;

        /// <summary>
        /// The window chosen by the last Setup call; OpenPopup and CloseAllPopups act only on this
        /// one.
        /// </summary>
        private GameObject activePopupWindow;

        public static PopupManager instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<PopupManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Callbacks are dropped when the manager is disabled, so none from an earlier popup runs
        /// after it is re-enabled.
        /// </summary>
        private void OnDisable() {
            confirmationYesCallback = null;
            confirmationNoCallback = null;
        }

        private void Setup(string header, string message, Enums.Popup paramType, System.Action callback,
            PopupType popupType = PopupType.Information, System.Action noCallback = null, Enums.Size paramSize = Enums.Size.Medium) {
            confirmationNoCallback = noCallback;
            confirmationYesCallback = callback;
            // The first popup whose type matches wins. If none matches, the window chosen by an
            // earlier call stays active.
            for (int i = 0; i < Popups.Length; i++) {
                Popup popupComponent = Popups[i].GetComponent<Popup>();
                if (paramType == popupComponent.Type) {
                    activePopupWindow = Popups[i];
                    break;
                }
            }
            Sprite icon;
            // Question popups skip SetPopUpSize, so they keep whatever size their window last had.
            switch (popupType) {
                case PopupType.Information:
                    icon = InformationSprite;
                    activePopupWindow.GetComponent<Popup>().SetPopUpSize(paramSize);
                    break;
                case PopupType.Warning:
                    icon = WarningSprite;
                    activePopupWindow.GetComponent<Popup>().SetPopUpSize(paramSize);
                    break;
                case PopupType.Error:
                    icon = ErrorSprite;
                    activePopupWindow.GetComponent<Popup>().SetPopUpSize(paramSize);
                    break;
                case PopupType.Question:
                    icon = QuestionSprite;
                    break;
                default:
                    icon = InformationSprite;
                    activePopupWindow.GetComponent<Popup>().SetPopUpSize(paramSize);
                    break;
            }
            activePopupWindow.GetComponent<Popup>().SetInformation(header, message, icon);
        }

        private void OpenPopup(bool open) {
            IsPopUpOpen = open;
            if (activePopupWindow != null) {
                activePopupWindow.SetActive(open);
            }
            if (MaskButton != null) {
                MaskButton.SetActive(open);
            }
        }

        /// <summary>
        /// Hides the tracked window and the mask. Unlike HandleButtons, it runs no callback and
        /// leaves the navigation mode unchanged.
        /// </summary>
        public void CloseAllPopups() {
            IsPopUpOpen = false;
            if (activePopupWindow != null) {
                activePopupWindow.SetActive(false);
            }
            if (MaskButton != null) {
                MaskButton.SetActive(false);
            }
        }

        /// <summary>
        /// Notification type with only 1 button.
        /// </summary>
        public static void ShowNotification(string header, string message, PopupType type = PopupType.Information, System.Action callback = null, 
            Enums.Size paramSize = Enums.Size.Medium) {
            // Does nothing when no PopupManager exists. A notification never has a no-callback.
            if (instance != null) {
                instance.Setup(header, message, Enums.Popup.Notification, callback, type, null, paramSize);
                instance.OpenPopup(true);
            }
        }

        /// <summary>
        /// Confirmation type with 2 buttons.
        /// </summary>
        public static void ShowConfirmation(string header, string message, PopupType type, System.Action okCallback, System.Action noCallback = null) {
            if (instance != null) {
                instance.confirmationYesCallback = okCallback;
                instance.confirmationNoCallback = noCallback;
                // An empty header or message is replaced by a single space before display.
                if (string.IsNullOrEmpty(header)) {
                    header = " ";
                }
                if (string.IsNullOrEmpty(message)) {
                    message = " ";
                }
                instance.Setup(header, message, Enums.Popup.Confirmation, okCallback, type, noCallback);
                instance.OpenPopup(true);
            } else {
                Debug.Log(header + ": " + message);
                // Unlike the other Show methods, a missing manager throws here after logging the
                // text.
                throw new System.NullReferenceException("PopupManager was null!");
            }
        }

        /// <summary>
        /// Non-interactive popup - reserved for loading screens and such uses.
        /// </summary>
        public static GameObject ShowNonInteractive(string header, string message, PopupType type = PopupType.Information) {
            if (instance != null) {
                if (string.IsNullOrEmpty(header)) {
                    header = " ";
                }
                if (string.IsNullOrEmpty(message)) {
                    message = " ";
                }
                instance.Setup(header, message, Enums.Popup.NonInteractive, null, type);
                instance.OpenPopup(true);

                // The window is returned so the caller can close or update it later; null means no
                // manager existed.
                return instance.activePopupWindow;
            } else {
                Debug.Log(header + ": " + message);
                return null;
            }
        }

        /// <summary>
        /// Use this to open other types of popups that do not contain confirmation dialogs.
        /// </summary>
        public static void ShowCustomPopup(string header, string text, Enums.Popup popup, System.Action callback) {
            if (instance != null) {
                // Uses the Setup defaults: Information icon, Medium size and no no-callback.
                instance.Setup(header, text, popup, callback);
                instance.OpenPopup(true);
            }
        }

        public delegate void PopupCallback();

        public void HandleButtons(bool value) {
            // The popup is closed before the callback runs, so a callback that opens another popup
            // is not hidden right away.
            MenuNavigationUIManager.instance.ResetNavigationMode(GameManager.CurrentScene);
            OpenPopup(false);
            if (value) {
                if (confirmationYesCallback != null)
                    confirmationYesCallback();
            } else {
                if (confirmationNoCallback != null)
                    confirmationNoCallback();
            }
        }
    }
}
