/*
 * Shows the mailbox's server messages one at a time, starting from the first each time the dialog
 * opens. The Next button moves forward and is hidden on the last message.
 */
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Pages through the server messages of the mailbox.
    /// </summary>
    public class ServerMessageDialog : BaseDialog
    {
        public Text TitleText;
        public Text MessageText;
        public GameObject NextButton;

        private int _index;

        private void OnEnable()
        {
            _index = 0;
            ShowMessage();
        }

        public void OnNextButtonClicked()
        {
            _index++;
            ShowMessage();
        }

        private void ShowMessage()
        {
            var messages = GameManager.instance.Mailbox.ServerMessages;
            // With no messages or an index past the end, both texts are emptied and Next is
            // hidden.
            if (messages == null || _index >= messages.Count)
            {
                TitleText.text = string.Empty;
                MessageText.text = string.Empty;
                NextButton.SetActive(false);
                return;
            }

            ServerMessageData message = messages[_index];
            TitleText.text = message.Title;
            MessageText.text = message.Text;
            // With 3 messages, Next shows for indices 0 and 1 and hides at index 2.
            NextButton.SetActive(_index < messages.Count - 1);
        }
    }
}
