using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Base of the tabs inside a menu or dialog; a menu shows one tab at a time.
    /// </summary>
    public class BaseTab : MonoBehaviour
    {
    }
}
