using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Base of the dialogs that live inside a menu (CareerMenu.GetDialog&lt;T&gt;).
    /// </summary>
    public class BaseMenuDialog : MonoBehaviour
    {
    }
}
