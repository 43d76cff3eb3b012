/*
 * Shows one team with a join control and a ranked member list. Initialize shows the loading icon,
 * hides the join button and requests the team. A successful result is stored in currentTeamData
 * and drawn by Refresh, which picks the join button state from the current player's team role and
 * the team's size and visibility, fills the header and rebuilds the list. btnJoinClick sends a
 * join request for the stored team, and JoinTeamCallback stores the returned team on the player
 * and redraws. OnDisable clears the list and the header text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class TeamDialog : BaseDialog
    {
        public delegate void TeamLeavedEventHandler(TeamData TeamData);

        public GameObject PrefabMemberItem;

        public TeamContainerHeader TeamContainerHeader;

        public GameObject LoadingIcon;

        public List ListTeamMembers;

        public Button ButtonJoin;

        public ScrollRect TeamMembersPanel;

        /// <summary>
        /// Null until the first successful fetch. btnJoinClick does nothing while it is null.
        /// </summary>
        TeamData currentTeamData;

        public void Initialize(string teamId)
        {

            LoadingIcon.SetActive(true);
            ButtonJoin.gameObject.SetActive(false);
            RaceCentralClient.TeamApi.Get(
                teamId,
                false, // already have member info
                GetTeamDataCallback);
        }

        void OnDisable()
        {
            ListTeamMembers.ClearAndDestroyListItems();

            TeamContainerHeader.TeamNameText.text = string.Empty;
            TeamContainerHeader.ScoreText.text = string.Empty;
        }

        /// <summary>
        /// On failure only the loading icon is hidden. The join button stays hidden from
        /// Initialize.
        /// </summary>
        private void GetTeamDataCallback(Result<TeamData> result)
        {
            LoadingIcon.SetActive(false);

            if (result.Success)
            {
                currentTeamData = result.Data;
                Refresh(result.Data);
            }
        }

        private void Refresh(TeamData teamData)
        {
            LoadingIcon.SetActive(false);

            var isInvited = false;
            var isFull = false;
            var isTeamed = false;

            /////////////////////////////////////////////DISABLE JOIN BUTTON/////////////////////////////////////////////
            if (teamData.TeamMembers.Count >= teamData.MaxMembers)
            {
                isFull = true;
            }

            // Any role other than Invited counts as already teamed, whichever team that is, and
            // hides the button.
            if (RaceCentralClient.CurrentPlayer.TeamData != null && RaceCentralClient.CurrentPlayer.TeamRole != TeamRole.Invited)
            {
                isTeamed = true;
            }
            else if (RaceCentralClient.CurrentPlayer.TeamData != null && RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Invited)
            {
                // An invite only counts when it is for this team. An invite to another team falls
                // through to Request or Join.
                if (RaceCentralClient.CurrentPlayer.TeamData.Id == teamData.Id && RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Invited)
                {
                    isInvited = true;
                }
            }

            if (isTeamed || isFull)
            {
                ButtonJoin.gameObject.SetActive(false);
            }
            else
            {
                if (isInvited)
                {
                    // Shown but locked, as a pending state.
                    ButtonJoin.gameObject.SetActive(true);
                    ButtonJoin.interactable = false;
                    ButtonJoin.GetComponentInChildren<Text>().text = "Pending";
                }
                else
                {
                    if (teamData.Visibility == TeamVisibility.InviteOnly)
                    {
                        // Invite-only teams get Request. Any other visibility gets Join, so a
                        // public team at 3 of 5 with an unteamed player shows Join.
                        ButtonJoin.gameObject.SetActive(true);
                        ButtonJoin.interactable = true;
                        ButtonJoin.GetComponentInChildren<Text>().text = "Request";
                    }
                    else if (teamData.TeamMembers.Count < teamData.MaxMembers)
                    {
                        ButtonJoin.gameObject.SetActive(true);
                        ButtonJoin.interactable = true;
                        ButtonJoin.GetComponentInChildren<Text>().text = "Join";
                    }
                }
            }
            /////////////////////////////////////////////END DISABLE JOIN BUTTON/////////////////////////////////////////////

            TeamContainerHeader.Init(teamData.Name, teamData.AvatarCode, teamData.TeamMembers.Count, teamData.MaxMembers, teamData.Score);

            // Cleared before rebuilding so a second Refresh, such as after a join, does not
            // duplicate rows.
            ListTeamMembers.ClearAndDestroyListItems();

            int rank = 1;

            // A value of 1 scrolls the ScrollRect to its top.
            TeamMembersPanel.verticalNormalizedPosition = 1f;
            // Ranks are sorted per league points DESC
            foreach (var member in teamData.TeamMembers.OrderByDescending(x=> x.Player.LeaguePoints))
            {
                var itemGo = Instantiate(PrefabMemberItem);
                var teamMemberItem = itemGo.GetComponent<TeamMemberItem>();
                teamMemberItem.Init(rank, member, false);
                ListTeamMembers.AddItem(teamMemberItem);
                rank++;
            }
        }

        public void btnJoinClick()
        {
            if (currentTeamData != null)
            {
                // This popup stays up until JoinTeamCallback closes all popups.
                PopupManager.ShowNonInteractive(string.Empty, BellariaLanguageManager.GetText("Common.Processing"), PopupType.Information);

                RaceCentralClient.TeamApi.Join(currentTeamData.Id, RaceCentralClient.CurrentPlayer.Id, JoinTeamCallback);
            }
        }

        private void JoinTeamCallback(Result<TeamData> result)
        {
            // The refresh flag is set and popups are closed on failure as well as on success.
            TeamRankingsTab.NeedsRefresh = true;
            PopupManager.instance.CloseAllPopups();

            if (result.Success)
            {
                // Refresh then evaluates the join button against this updated TeamData.
                RaceCentralClient.CurrentPlayer.TeamData = result.Data;
                Refresh(result.Data);
                // The tutorial quest is checked only after a successful join.
                QuestManager.instance.Checker.TutorialQuestCheck(Enums.TutorialQuestType.JoinTeam);
            }
        }
    }
}
