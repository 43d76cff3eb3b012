using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The league medal at the end of the league progress bar.
    /// </summary>
    public class ProgressBarMedal : MonoBehaviour
    {
        public Image MedalImage;
        public Sprite[] MedalSprites;

        public void PunchAnimation()
        {
            transform.DOComplete();
            transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.4f);
        }

        public void UpdateMedalSprite(int leagueRank)
        {
            MedalImage.sprite = MedalSprites[Mathf.Clamp(leagueRank, 0, MedalSprites.Length - 1)];
        }
    }
}
