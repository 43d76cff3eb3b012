/*
 * Shows one boss's state on a UI card. Defeated and unlocked both draw the portrait in white and
 * differ only in the defeated marker; locked greys the portrait and hides the marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class BossItem : MonoBehaviour
    {
        public int BossIndex;
        public Image BossImage;
        public GameObject BossDefeatedImage;

        public void SetDefeated()
        {
            BossImage.color = Color.white;
            BossDefeatedImage.SetActive(true);
        }

        public void SetLocked()
        {
            BossImage.color = Color.gray;
            BossDefeatedImage.SetActive(false);
        }

        public void SetUnLocked()
        {
            BossImage.color = Color.white;
            BossDefeatedImage.SetActive(false);
        }
    }
}
