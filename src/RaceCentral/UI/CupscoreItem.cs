using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A row of the cup standings after a cup race; the caller fills its texts.
    /// </summary>
    public class CupscoreItem : MonoBehaviour
    {
        public Image Avatar;
        public Text NameText;
        public Text PositionText;
        public Text RacePointsText;
        public Text PointsText;

        public Player Player;
        public string AvatarCode;
        public string NickName;
        public int Position;
        public int Points;
        public int RacePoints;

        public void PictureCallback(Sprite sprite)
        {
            if (Avatar != null)
                Avatar.sprite = sprite;
        }
    }
}
