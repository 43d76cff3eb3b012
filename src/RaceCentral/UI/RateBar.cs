/*
 * Eases a bar toward a width that matches the current track's rate, except in Cup mode.
 * UpdateRateBar works out the target from the background bar's size and sets a flag. Update then
 * moves MovingBar toward that target each frame with SmoothDamp.
 */
using UnityEngine;
using UnityEngine.UI;
namespace RaceCentral.UI
{
    public class RateBar : MonoBehaviour
    {
        public Image MovingBar;
        public Image BgBarImage;

        private float barWidth;
        private float barHeight;
        private float newWidth;
        private float velocity = 0f;
        private bool isDoneUpdating;

        public void UpdateRateBar()
        {

            barWidth = BgBarImage.GetComponent<RectTransform>().rect.width;
            barHeight = BgBarImage.GetComponent<RectTransform>().rect.height;


            isDoneUpdating = false;

            // In Cup mode the flag stays false, so Update stops moving the bar and it keeps its
            // last width.
            if (GameManager.CurrentGameMode != Enums.GameModes.Cup)
            {         
                newWidth = 0;
                // The track rate is used as the Lerp fraction and clamped to between 0 and 1. For
                // example, a rate of 0.6 on a background 200 wide gives a width of 120.
                newWidth = Mathf.Lerp(0, barWidth, OnlineTrackHandler.instance.GetTrackRate(GameManager.CurrentTrackId));
                isDoneUpdating = true;
            }
        }
        private void Update()
        {

            if (isDoneUpdating == true)
            { 
                // The damping continues every frame while the flag is set, and velocity carries
                // over from frame to frame.
                float newWidth2 = Mathf.SmoothDamp(MovingBar.rectTransform.sizeDelta.x, newWidth, ref velocity, 0.5f);
                MovingBar.rectTransform.sizeDelta = new Vector2(newWidth2, barHeight);
            }
        }
    }

}
