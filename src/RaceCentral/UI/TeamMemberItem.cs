/*
 * Fills a team member row and, for an admin view, shows the actions allowed for that member,
 * sending each to TeamApi. A successful promote or accept changes the member's role locally and
 * runs Init again, so the texts and buttons match the new role. A successful kick or decline
 * destroys the row. Every successful action sets TeamRankingsTab.NeedsRefresh.
 */
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// A member row of a team. A team admin sees buttons to promote or kick a member and to accept
    /// or decline one who asked to join; each goes through TeamApi.
    /// </summary>
    public class TeamMemberItem : MonoBehaviour
    {
        public Text PositionText;
        public Text NameText;
        public Text LeaguePointsText;
        public Text RoleText;
        public Image AvatarImage;
        public GameObject PromoteButton;
        public GameObject KickButton;
        public GameObject AcceptButton;
        public GameObject DeclineButton;

        /// <summary>
        /// Position, member and admin flag are kept so Init can run again after a role change.
        /// </summary>
        private int _position;
        private TeamMember _member;
        private bool _showAdmin;

        public void Init(int position, TeamMember member, bool showAdmin)
        {
            _position = position;
            _member = member;
            _showAdmin = showAdmin;

            PositionText.text = position.ToString();
            NameText.text = member.Player.Nickname;
            LeaguePointsText.text = member.Player.LeaguePoints.ToString();
            RoleText.text = member.TeamRole.ToString();
            AvatarImage.sprite = AvatarManager.instance.GetPlayerAvatar(member.Player.AvatarCode, member.Player.FacebookId, 80, PictureCallback);

            // No actions are offered on the player's own row or on the team creator, and none
            // unless the admin view is on.
            bool admin = showAdmin && member.Player.Id != RaceCentralClient.CurrentPlayer.Id && member.TeamRole != TeamRole.Creator;
            bool invited = member.TeamRole == TeamRole.Invited;
            // Only a member with the Normal role can be promoted; kick is for anyone not invited,
            // accept and decline only for an invited member.
            PromoteButton.SetActive(admin && member.TeamRole == TeamRole.Normal);
            KickButton.SetActive(admin && !invited);
            AcceptButton.SetActive(admin && invited);
            DeclineButton.SetActive(admin && invited);
        }

        public void PictureCallback(Sprite sprite)
        {
            // The check covers a download that finishes after the image is gone.
            if (AvatarImage != null)
                AvatarImage.sprite = sprite;
        }

        public void OnPromoteButtonClicked()
        {
            RaceCentralClient.TeamApi.Promote(_member.Player.Id, r => RoleChanged(r, TeamRole.Administrator));
        }

        public void OnAcceptButtonClicked()
        {
            RaceCentralClient.TeamApi.Accept(_member.Player.Id, r => RoleChanged(r, TeamRole.Normal));
        }

        public void OnKickButtonClicked()
        {
            RaceCentralClient.TeamApi.Kick(_member.Player.Id, Removed);
        }

        public void OnDeclineButtonClicked()
        {
            RaceCentralClient.TeamApi.Decline(_member.Player.Id, Removed);
        }

        private void RoleChanged(Result<object> result, TeamRole role)
        {
            if (!result.Success)
                return;
            _member.TeamRole = role;
            TeamRankingsTab.NeedsRefresh = true;
            // After an accept, an invited member becomes Normal, so accept and decline hide and
            // promote and kick show.
            Init(_position, _member, _showAdmin);
        }

        private void Removed(Result<object> result)
        {
            if (!result.Success)
                return;
            TeamRankingsTab.NeedsRefresh = true;
            // The row is destroyed here, so it disappears without the list being rebuilt.
            Destroy(gameObject);
        }
    }
}
