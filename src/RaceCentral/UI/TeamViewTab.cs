/*
 * Shows the player's team as a header plus a member list sorted by league points, with a leave
 * button. OnEnable hides the button, clears the list, shows a loading icon and requests the team.
 * Full details are requested only for a creator or administrator. The callback stores the data,
 * draws it and reveals the leave button. Leaving asks a creator to confirm first. The leave
 * callback closes popups, marks rankings stale and raises OnTeamLeaved on success.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Bellaria.Localization;

using Bellaria.Azure;

using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TeamViewTab : MonoBehaviour
    {
        public static bool NeedsRefresh;

        public GameObject PrefabMemberItem;
        public TeamContainerHeader TeamContainerHeader;
        public GameObject LoadingIcon;
        public List ListTeamMembers;
        public GameObject LeaveButton;

        public delegate void TeamLeavedEventHandler(TeamData TeamData);
        public static event TeamLeavedEventHandler OnTeamLeaved;

        /// <summary>
        /// OnEnable overwrites this only when the player has team data; otherwise the request uses
        /// the last stored id.
        /// </summary>
        string teamId;
        /// <summary>
        /// Set only by a successful fetch; the leave actions read it.
        /// </summary>
        TeamData currentData;

        void OnEnable()
        {
            // Hidden until a fetch succeeds, so a leave click always finds currentData filled.
            LeaveButton.SetActive(false);
            ListTeamMembers.ClearAndDestroyListItems();
            LoadingIcon.SetActive(true);

            bool fullDetails = false;

            if (RaceCentralClient.CurrentPlayer.TeamData != null)
            {
                teamId = RaceCentralClient.CurrentPlayer.TeamData.Id;

                if (RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Creator || RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Administrator)
                {
                    fullDetails = true;
                }
            }

            RaceCentralClient.TeamApi.Get(teamId, fullDetails, OnGetTeamDataCallback);
        }

        void OnGetTeamDataCallback(Result<TeamData> result)
        {
            LoadingIcon.SetActive(false);

            if (result.Success)
            {
                currentData = result.Data;

                Refresh(result.Data);
                LeaveButton.SetActive(true);
            }
        }

        public void Refresh(TeamData teamData)
        {
            teamId = teamData.Id;
            NeedsRefresh = false;
            TeamContainerHeader.Init(teamData.Name, teamData.AvatarCode, teamData.TeamMembers.Count, teamData.MaxMembers, teamData.Score);
            ListTeamMembers.ClearAndDestroyListItems();
            int i = 1;

            // The role comes from the fetched member list, not from CurrentPlayer.TeamRole. If the
            // local player is not in the list, admin controls stay off.
            TeamRole? role = null;
            bool showAdminForTeam = false;

            var localPlayer = teamData.TeamMembers.Where(x => x.Player.Id == RaceCentralClient.CurrentPlayer.Id).FirstOrDefault();
            if (localPlayer != null)
            {
                role = localPlayer.TeamRole;
                if (role == TeamRole.Administrator || role == TeamRole.Creator)
                {
                    showAdminForTeam = true;
                }
            }

            // Members are numbered from 1 by descending league points. For example, points 50, 80
            // and 20 become ranks 1 for 80, 2 for 50 and 3 for 20. Members with equal points keep
            // their input order, because OrderByDescending is stable.
            foreach (TeamMember member in teamData.TeamMembers.OrderByDescending(x => x.Player.LeaguePoints))
            {
                TeamMemberItem itemObj = Instantiate(PrefabMemberItem).GetComponent<TeamMemberItem>();
                itemObj.Init(i, member, showAdminForTeam);
                ListTeamMembers.AddItem(itemObj);
                i++;
            }
        }

        public void btnLeaveTeamClick()
        {
            // True only when the local player appears in the stored team with the Creator role.
            var isCreator = currentData.TeamMembers.Any(x => x.Player.Id == RaceCentralClient.CurrentPlayer.Id && x.TeamRole == TeamRole.Creator);

            if (isCreator)
            {
                // LeaveTeam runs only if the player confirms the warning.
                PopupManager.ShowConfirmation(string.Empty, BellariaLanguageManager.GetText("Popup.TeamLeaveCreator"), PopupType.Warning, LeaveTeam);
            }
            else
            {
                LeaveTeam();
            }
        }

        void LeaveTeam()
        {
            PopupManager.ShowNonInteractive(string.Empty, BellariaLanguageManager.GetText("Common.Processing"), PopupType.Information);
            RaceCentralClient.TeamApi.Leave(currentData.Id, LeaveTeamCallback);
        }

        void LeaveTeamCallback(Result<TeamData> result)
        {
            PopupManager.instance.CloseAllPopups();
            // Rankings are marked stale even when leaving fails. In that case the popups close and
            // no error is shown.
            TeamRankingsTab.NeedsRefresh = true;

            if (result.Success)
            {
                if (OnTeamLeaved != null)
                {
                    OnTeamLeaved(result.Data);
                }
            }
        }
    }
}
