/*
 * Rates the current track once: it sends the rating through the backend handler, then shows the
 * voted sprite and disables the indicator's button so it cannot be pressed again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class RatePanel : MonoBehaviour
    {
        [Header("Track Rate")]
        public Image VoteIndicator;
        public Sprite NotVotedSprite;
        public Sprite VotedSprite;

        public void RateTrack()
        {
            GameManagerBackendHandler.instance.RateTrack(GameManager.CurrentTrackId);
            VoteIndicator.sprite = VotedSprite;
            VoteIndicator.GetComponent<Button>().interactable = false;
        }
    }
}
