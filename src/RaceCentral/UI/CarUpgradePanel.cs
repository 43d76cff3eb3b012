using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The upgrade panel of the garage: one row of pips and an upgrade button per stat, and the
    /// class upgrade. TuningManager fills and enables them.
    /// </summary>
    public class CarUpgradePanel : MonoBehaviour
    {
        public Image[] SpeedPips;
        public Image[] GripPips;
        public Image[] TurnPips;
        public Image[] ClassTotalPips;

        public Button TopSpeedUpgradeButton;
        public Button GripUpgradeButton;
        public Button TurnSpeedUpgradeButton;
        public BellariaButton ClassUpgradeButton;
    }
}
