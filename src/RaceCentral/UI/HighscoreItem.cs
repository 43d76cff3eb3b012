using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A row of the race and session leaderboards; the callers fill its texts.
    /// </summary>
    public class HighscoreItem : MonoBehaviour
    {
        public Text TimeText;
        public Text NameText;
        public Text PositionText;
        public Image AvatarImage;

        public CompactPlayer Player;
        public string NickName;
        public string AvatarCode;
        public int Position;
        public float Total;
        public float BestLap;

        public void PictureCallback(Sprite sprite)
        {
            if (AvatarImage != null)
                AvatarImage.sprite = sprite;
        }
    }
}
