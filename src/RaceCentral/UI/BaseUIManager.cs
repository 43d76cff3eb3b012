/*
 * Base MonoBehaviour for UI managers, with an overridable Start that does nothing.
 */
using static RaceCentral.Enums;
using UnityEngine.UI;
using Bellaria.Localization;
using UnityEngine;

namespace RaceCentral.UI
{
    public class BaseUIManager : MonoBehaviour
    {
        // Use this for initialization
        protected virtual void Start()
        {

        }
    }
}
