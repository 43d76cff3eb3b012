/*
 * Declares a MonoBehaviour type in RaceCentral.UI with one private, parameterless, empty method.
 */
using UnityEngine;

namespace RaceCentral.UI
{
    public class BaseMenu: MonoBehaviour
    {
        private void OnEnabled()
        {
        }
    }
}
