using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A competitor row of the cup, event and tour standings; the callers fill its texts.
    /// </summary>
    public class PlayerItem : MonoBehaviour
    {
        public Image AvatarImage;
        public Image LeagueImage;
        public Text NameText;
        public Text PositionText;

        public CompactPlayer Player;
        public string AvatarCode;
        public int Position;
        public float Time;
        public int RewardCoins;

        /// <summary>
        /// Sets the avatar once it has been downloaded.
        /// </summary>
        public void PictureCallback(Sprite sprite)
        {
            if (AvatarImage != null)
                AvatarImage.sprite = sprite;
        }
    }
}
