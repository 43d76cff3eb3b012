/*
 * Fills a team row with its rank, name, member count, score and avatar, and opens that team's
 * dialog when tapped.
 */
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A team row of the team search and rankings; tapping it opens the team dialog.
    /// </summary>
    public class TeamDataItem : MonoBehaviour
    {
        public Text PositionText;
        public Text NameText;
        public Text MembersText;
        public Text ScoreText;
        public Image AvatarImage;

        private TeamCompactData _data;

        public void Init(TeamCompactData data, int position)
        {
            // The data is kept so the click can open the team by its id.
            _data = data;
            PositionText.text = position.ToString();
            NameText.text = data.Name;
            // With no participant list the row shows "0" members.
            MembersText.text = data.TeamParticipantIds != null ? data.TeamParticipantIds.Count.ToString() : "0";
            ScoreText.text = data.Score.ToString();
            AvatarImage.sprite = AvatarManager.instance.GetTeamAvatar(data.AvatarCode);
        }

        public void OnItemClicked()
        {
            UIDialogManager.instance.ToggleTeamDialog(_data.Id);
        }
    }
}
