using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A row of the league, track and event podium leaderboards; the callers fill its texts.
    /// </summary>
    public class LeaderboardItem : MonoBehaviour
    {
        public Text NameText;
        public Text TimeText;
        public Text PositionText;
        public Text LeaguePointsText;
        public Image AvatarImage;
        public Image LeagueIcon;

        public CompactPlayer Player;
        public string NickName;
        public string AvatarCode;
        public int LeaguePoints;
        public int Position;
        public float BestLap;
        public float Total;

        public void PictureCallback(Sprite sprite)
        {
            if (AvatarImage != null)
                AvatarImage.sprite = sprite;
        }
    }
}
