using DG.Tweening;
using DG.Tweening.Core;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A race marker on the career map or the progress bar; its button is wired by the career tab.
    /// </summary>
    public class MapMarkerItem : MonoBehaviour
    {
        public Button Button;
        public Image MarkerImage;
        public Image TierImage;
        public Text PositionText;
        public GameObject Selection;
        public GameObject Trophy;
        public GameObject Lock;

        public MapPreview MapPreview;
        public Vector2 MarkerTransform;
        public bool Completed;

        public void ToggleSelection(bool selected)
        {
            Selection.SetActive(selected);
        }

        /// <summary>
        /// Pops the marker in after the given delay.
        /// </summary>
        public void AnimateMarker(float delay)
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
            transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.4f).SetDelay(delay);
        }

        /// <summary>
        /// Pops the tier image; a highlighted trophy (the track raced last) gets a stronger punch.
        /// </summary>
        public void AnimateTrophy(float delay, float strength, bool highlight = true)
        {
            Trophy.SetActive(highlight);
            TierImage.transform.DOKill();
            TierImage.transform.localScale = Vector3.one;
            TierImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f) * strength, 0.5f).SetDelay(delay);
        }

        /// <summary>
        /// Repeats the given tween animation on the marker without end.
        /// </summary>
        public void AnimateLoopMarker(float delay, DOTweenAnimationType animationType)
        {
            transform.DOKill();
            if (animationType == DOTweenAnimationType.ShakeScale)
                transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 1f).SetDelay(delay).SetLoops(-1);
            else
                transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 1f).SetDelay(delay).SetLoops(-1);
        }
    }
}
