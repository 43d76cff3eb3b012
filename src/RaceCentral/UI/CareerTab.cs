using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// The career tab of the main menu; its buttons open the career menu in a game mode.
    /// </summary>
    public class CareerTab : BaseTab
    {
        public GameObject TourButton;
    }
}
