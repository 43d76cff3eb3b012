using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Invites to the running event; joining opens the career menu on the event tab, which joins it.
    /// </summary>
    public class EventJoinDialog : BaseDialog
    {
        public Text EventNameText;

        private void OnEnable()
        {
            if (EventManager.ActiveEvent != null)
                EventNameText.text = EventManager.ActiveEvent.Name;
        }

        public void OnJoinButtonClicked()
        {
            UIDialogManager.instance.CloseEventJoin();
            UIManager.instance.ToggleCareerMenu(Enums.GameModes.Event);
        }
    }
}
