using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Shows what a track is worth: its value, the value with reward cards, and a bar of the value
    /// up to MaxValue.
    /// </summary>
    public class TrackValueContainer : MonoBehaviour
    {
        public Text ValueText;
        public Text CardsValueText;
        public RectTransform BarFill;
        public float BarWidth = 200f;
        public int MaxValue = 1000;

        public void SetTrackValueBar(int value, int cardsValue)
        {
            ValueText.text = value.ToString();
            CardsValueText.text = cardsValue.ToString();
            BarFill.sizeDelta = new Vector2(BarWidth * Mathf.Clamp01((float)value / MaxValue), BarFill.sizeDelta.y);
        }
    }
}
