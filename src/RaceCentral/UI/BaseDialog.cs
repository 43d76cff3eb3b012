using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Base of the pop-up dialogs that UIDialogManager shows, hides and queues by type.
    /// </summary>
    public class BaseDialog : MonoBehaviour
    {
        // Tints for buttons that can or cannot be used (grey 0.5 as in ShopTab).
        protected Color enabledColor = new Color(1f, 1f, 1f);
        protected Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
    }
}
