using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The speedometer of the HUD: a needle turned from MinAngle to MaxAngle over 0..MaxSpeed.
    /// </summary>
    public class SpeedOMeter : MonoBehaviour
    {
        public Transform Needle;
        public Text SpeedText;
        public float MaxSpeed = 20f;
        public float MinAngle = 120f;
        public float MaxAngle = -120f;
        public float DisplayMultiplier = 10f;

        public void UpdateSpeedoMeter(float speed)
        {
            float t = Mathf.Clamp01(speed / MaxSpeed);
            Needle.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(MinAngle, MaxAngle, t));
            SpeedText.text = Mathf.RoundToInt(speed * DisplayMultiplier).ToString();
        }
    }
}
