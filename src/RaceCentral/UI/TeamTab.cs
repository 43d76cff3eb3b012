/*
 * Hosts the four team sub-tabs and three buttons that switch between them. Start opens the edit
 * tab for players with no team or only an invited role, and the view tab otherwise. The static
 * OnTeamCreated and OnTeamLeaved events move the player to the view or edit tab. ToggleTab
 * activates exactly one sub-tab and disables the button for the tab shown. The edit button serves
 * both the edit and the view tab.
 */
using UnityEngine;
using UnityEngine.UI;

using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TeamTab : BaseTab
    {
        /// <summary>
        /// TeamEditButton opens either the edit or the view tab, depending on the player's
        /// membership.
        /// </summary>
        public Button TeamEditButton, TeamSearchButton, TeamRankingsButton;
        public TeamEditTab TeamEditTab;
        public TeamViewTab TeamViewTab;
        public TeamSearchTab TeamSearchTab;
        public TeamRankingsTab TeamRankingsTab;
        enum Tab
        {
            TeamEdit, TeamView, TeamSearch, TeamRankings
        }

        void Start()
        {
            // An invited player is treated like one without a team and gets the creation form.
            if (RaceCentralClient.CurrentPlayer.TeamData == null || RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Invited)
            {
                ToggleTab(Tab.TeamEdit);
            }
            else
            {
                ToggleTab(Tab.TeamView);
            }
        }

        void OnEnable()
        {
            // These events are static, so they are added here and removed in OnDisable. A disabled
            // TeamTab then stops reacting, and re-enabling does not add the handlers twice.
            TeamEditTab.OnTeamCreated += OnTeamCreatedEventHandler;
            TeamViewTab.OnTeamLeaved += OnTeamLeavedEventHandler;
            TeamEditButton.onClick.AddListener(OnTeamEditButtonClick);
            TeamSearchButton.onClick.AddListener(OnTeamSearchButtonClick);
            TeamRankingsButton.onClick.AddListener(OnTeamRankingsButtonClick);
        }

        void OnDisable()
        {
            TeamEditTab.OnTeamCreated -= OnTeamCreatedEventHandler;
            TeamViewTab.OnTeamLeaved -= OnTeamLeavedEventHandler;
            TeamEditButton.onClick.RemoveListener(OnTeamEditButtonClick);
            TeamSearchButton.onClick.RemoveListener(OnTeamSearchButtonClick);
            TeamRankingsButton.onClick.RemoveListener(OnTeamRankingsButtonClick);
        }

        void ResetTabs()
        {
            TeamEditTab.gameObject.SetActive(true);
            TeamSearchTab.gameObject.SetActive(false);
            TeamRankingsTab.gameObject.SetActive(false);
        }

        private void OnTeamCreatedEventHandler(TeamData data)
        {
            // Activating the view tab runs its OnEnable, which starts a fetch. Refresh then draws
            // the newly created team from the returned data without waiting for that fetch.
            ToggleTab(Tab.TeamView);
            TeamViewTab.Refresh(data);
        }

        private void OnTeamLeavedEventHandler(TeamData data)
        {
            // Cleared before switching, so later membership checks here and in the view tab treat
            // the player as team-less.
            RaceCentralClient.CurrentPlayer.TeamData = null;

            ToggleTab(Tab.TeamEdit);
        }

        void OnTeamEditButtonClick()
        {
            if (RaceCentralClient.CurrentPlayer.TeamData == null || RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Invited)
            {
                ToggleTab(Tab.TeamEdit);
            }
            else
            {
                ToggleTab(Tab.TeamView);
            }
        }

        void OnTeamSearchButtonClick()
        {
            ToggleTab(Tab.TeamSearch);
        }

        void OnTeamRankingsButtonClick()
        {
            ToggleTab(Tab.TeamRankings);
        }

        /// <summary>
        /// In both the edit and view cases the edit button is disabled, because that button leads
        /// to whichever of the two the player belongs in.
        /// </summary>
        private void ToggleTab(Tab tab)
        {
            switch (tab)
            {
                case Tab.TeamEdit:
                    TeamEditButton.interactable = false;
                    TeamSearchButton.interactable = true;
                    TeamRankingsButton.interactable = true;

                    TeamEditTab.gameObject.SetActive(true);
                    TeamViewTab.gameObject.SetActive(false);
                    TeamSearchTab.gameObject.SetActive(false);
                    TeamRankingsTab.gameObject.SetActive(false);

                    break;
                case Tab.TeamView:
                    TeamEditButton.interactable = false;
                    TeamSearchButton.interactable = true;
                    TeamRankingsButton.interactable = true;

                    TeamEditTab.gameObject.SetActive(false);
                    TeamViewTab.gameObject.SetActive(true);
                    TeamSearchTab.gameObject.SetActive(false);
                    TeamRankingsTab.gameObject.SetActive(false);

                    break;
                case Tab.TeamSearch:
                    TeamEditButton.interactable = true;
                    TeamSearchButton.interactable = false;
                    TeamRankingsButton.interactable = true;

                    TeamEditTab.gameObject.SetActive(false);
                    TeamViewTab.gameObject.SetActive(false);
                    TeamSearchTab.gameObject.SetActive(true);
                    TeamRankingsTab.gameObject.SetActive(false);

                    break;
                case Tab.TeamRankings:
                    TeamEditButton.interactable = true;
                    TeamSearchButton.interactable = true;
                    TeamRankingsButton.interactable = false;

                    TeamEditTab.gameObject.SetActive(false);
                    TeamViewTab.gameObject.SetActive(false);
                    TeamSearchTab.gameObject.SetActive(false);
                    TeamRankingsTab.gameObject.SetActive(true);

                    break;
                // Every enum value is handled above, so this branch does nothing.
                default:
                    break;
            }
        }

    }

}
