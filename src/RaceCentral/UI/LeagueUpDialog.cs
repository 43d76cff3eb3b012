/*
 * Each time it is shown, fills the league icon, level icon and point text from the player's
 * current league points.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Congratulates on the league the player has reached.
    /// </summary>
    public class LeagueUpDialog : BaseDialog
    {
        public Image LeagueIcon;
        public Image LeagueLevelIcon;
        public Text LeaguePointsText;

        private void OnEnable()
        {
            // The league index comes from the points, so both icons always match the shown "LP"
            // value.
            int leagueIndex = PlayerProgression.GetLeagueIndex(PlayerProgression.LeaguePoints);
            LeagueIcon.sprite = AvatarManager.instance.GetLeagueRankIcon(leagueIndex);
            LeagueLevelIcon.sprite = AvatarManager.instance.GetLeagueRankLevelIcon(leagueIndex);
            LeaguePointsText.text = PlayerProgression.LeaguePoints + " LP";
        }
    }
}
