/*
 * Turns a car's turn speed, top speed and grip into widths for three stat bars. Each stat is
 * normalized to a fraction of its own fixed range and mapped onto a 49-unit width. Depending on
 * the upgrade type, the affected bars are tweened with DOTween and flash from green back to their
 * normal colour. With no upgrade type, all three bars are set instantly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace RaceCentral.UI
{
    public class CarStatBars : MonoBehaviour
    {

        public Image SpeedBar;
        public Image TurnBar;
        public Image GripBar;

        private float barWidth;
        private float barHeight;
        private float currentTopSpeedWidth;
        private float currentTurnSpeedWidth;
        private float currentGripWidth;
        private float newTopSpeedWidth;
        private float newTurnSpeedWidth;
        private float newGripWidth;
        private float TurnSpeedvelocity = 0f;
        private float TopSpeedvelocity = 0f;
        private float Gripvelocity = 0f;

        public void SetBar(float turnSpeed, float topSpeed, float grip, Enums.UpgradeType type)
        {
            barWidth = 49; // bar image size
            // The height is read from SpeedBar only and used for all three bars.
            barHeight = SpeedBar.GetComponent<RectTransform>().rect.height;

            newTopSpeedWidth = 0;
            newTurnSpeedWidth = 0;
            newGripWidth = 0;


            // The ranges are 7 to 22 for top speed, 1 to 4.2 for turn speed and 4 to 70 for grip.
            // For example, a top speed of 14.5 gives (14.5 - 7) / 15 = 0.5, which the Lerp below
            // turns into a width of 24.5. Mathf.Lerp clamps its fraction to between 0 and 1, so
            // values outside a range give a width of 0 or 49.
            currentTopSpeedWidth = (topSpeed - 7) / (22f - 7);
            currentTurnSpeedWidth = (turnSpeed - 1) / (4.2f - 1);
            currentGripWidth = (grip - 4) / (70 - 4);

            newTopSpeedWidth = Mathf.Lerp(0, barWidth, currentTopSpeedWidth);
            newTurnSpeedWidth = Mathf.Lerp(0, barWidth, currentTurnSpeedWidth);
            newGripWidth = Mathf.Lerp(0, barWidth, currentGripWidth);

            // Completing any running tweens first makes the new tweens start from the final size
            // and colour of the previous call. This stops a From colour tween from taking a
            // half-green colour as its end colour.
            SpeedBar.GetComponent<Image>().DOComplete();
            TurnBar.GetComponent<Image>().DOComplete();
            GripBar.GetComponent<Image>().DOComplete();
            SpeedBar.rectTransform.DOComplete();
            TurnBar.rectTransform.DOComplete();
            GripBar.rectTransform.DOComplete();

            switch (type)
            {
                case Enums.UpgradeType.Speed:
                    SpeedBar.rectTransform.DOSizeDelta(new Vector2(newTopSpeedWidth, barHeight), 0.7f);
                    // From() starts the colour at green and fades it back to the image's current
                    // colour over 1.3 seconds, while the resize takes 0.7 seconds.
                    SpeedBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    break;
                case Enums.UpgradeType.Turn:
                    TurnBar.rectTransform.DOSizeDelta(new Vector2(newTurnSpeedWidth, barHeight), 0.7f);
                    TurnBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    break;
                case Enums.UpgradeType.Grip:
                    GripBar.rectTransform.DOSizeDelta(new Vector2(newGripWidth, barHeight), 0.7f);
                    GripBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    break;
                // A class upgrade animates and flashes all three bars.
                case Enums.UpgradeType.Class:
                    GripBar.rectTransform.DOSizeDelta(new Vector2(newGripWidth, barHeight), 0.7f);
                    GripBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    TurnBar.rectTransform.DOSizeDelta(new Vector2(newTurnSpeedWidth, barHeight), 0.7f);
                    TurnBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    SpeedBar.rectTransform.DOSizeDelta(new Vector2(newTopSpeedWidth, barHeight), 0.7f);
                    SpeedBar.GetComponent<Image>().DOColor(Color.green, 1.3f).From();
                    break;
                // With no upgrade type, all three sizes are set without tweening or a flash. Any
                // other type leaves the bars unchanged.
                case Enums.UpgradeType.None:
                    TurnBar.rectTransform.sizeDelta = new Vector2(newTurnSpeedWidth, barHeight);
                    SpeedBar.rectTransform.sizeDelta = new Vector2(newTopSpeedWidth, barHeight);
                    GripBar.rectTransform.sizeDelta = new Vector2(newGripWidth, barHeight);

                    break;
                default:
                    break;

            }
        }




    }
}
