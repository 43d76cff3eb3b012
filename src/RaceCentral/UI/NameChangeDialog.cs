/*
 * Lets the player rename themselves, starting from the current nickname and sending the new one
 * with the unchanged avatar code.
 */
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Changes the player's nickname through PlayerApi.UpdateBasicInfo; the avatar stays.
    /// </summary>
    public class NameChangeDialog : BaseDialog
    {
        public InputField NameInput;

        private void OnEnable()
        {
            NameInput.text = RaceCentralClient.CurrentPlayer.Nickname;
        }

        public void OnConfirmButtonClicked()
        {
            // Surrounding spaces are trimmed; a name that is empty or only spaces sends nothing
            // and keeps the dialog open.
            string nickname = NameInput.text.Trim();
            if (nickname.Length == 0)
                return;

            RaceCentralClient.PlayerApi.UpdateBasicInfo(nickname, RaceCentralClient.CurrentPlayer.AvatarCode);
            // The dialog closes right after the request is sent, without waiting for its result.
            UIDialogManager.instance.CloseNameChange();
        }
    }
}
