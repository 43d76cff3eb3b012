using System;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Tells that a game mode has been unlocked; accepting runs the accept action, declining the
    /// other one. It is set up when queued and shown later.
    /// </summary>
    public class ContentUnlockedDialog : BaseDialog
    {
        public Text UnlockText;
        public Text GameModeText;

        private Action _acceptCallback;
        private Action _declineCallback;

        public BaseDialog Initialize(string text, Enums.GameModes gameMode, Action acceptCallback, Action declineCallback)
        {
            UnlockText.text = text;
            GameModeText.text = gameMode.ToString();
            _acceptCallback = acceptCallback;
            _declineCallback = declineCallback;
            return this;
        }

        public void OnAcceptButtonClicked()
        {
            UIDialogManager.instance.CloseContentUnlockedDialog();
            if (_acceptCallback != null)
                _acceptCallback();
        }

        public void OnDeclineButtonClicked()
        {
            UIDialogManager.instance.CloseContentUnlockedDialog();
            if (_declineCallback != null)
                _declineCallback();
        }
    }
}
