/*
 * Team-creation form. The create button is enabled only while the name field has text. A click
 * shows a processing popup and sends the name, a country code derived from the system language,
 * the selected avatar code and the visibility to TeamApi.Create. The callback closes popups and
 * marks rankings stale. On success it raises the static OnTeamCreated, and on failure it shows the
 * error. The tutorial quest check runs either way.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria;

using RaceCentral.Azure.Models;
using Bellaria.Localization;

namespace RaceCentral.UI
{
    public class TeamEditTab : BaseTab
    {
        public TeamAvatarSelector TeamAvatarSelector;
        public TeamTypeSelector TeamTypeSelector;
        public InputField TeamNameInputField;
        public Button CreateTeamButton;
        public delegate void TeamCreatedEventHandler(TeamData TeamData);
        /// <summary>
        /// Static, so it is shared by every instance. Subscribers such as TeamTab must remove their
        /// handlers themselves.
        /// </summary>
        public static event TeamCreatedEventHandler OnTeamCreated;

        void OnEnable()
        {
            TeamNameInputField.onValueChanged.AddListener(OnTeamNameInputChange);
            TeamAvatarSelector.SetEnabled(true);
            CreateTeamButton.gameObject.SetActive(true);
            // Sets the button from any text already in the field, because onValueChanged only
            // reports later edits.
            SetCreateButtonState(TeamNameInputField.text);
        }

        void OnDisable()
        {
            TeamNameInputField.onValueChanged.RemoveListener(OnTeamNameInputChange);
        }

        public void btnCreateTeamClick()
        {
            if (ValidateInfo())
            {
                PopupManager.ShowNonInteractive(string.Empty, BellariaLanguageManager.GetText("Common.Processing"), PopupType.Information);
                // Visibility is read from TeamTypeSelector's static property, so it is whatever
                // value was last set by any selector.
                RaceCentralClient.TeamApi.Create(TeamNameInputField.text, string.Empty, Utilities.GetCountryCode(Application.systemLanguage), TeamAvatarSelector.AvatarCode, TeamTypeSelector.TeamVisibility, OnTeamCreateCallback);
            }
        }

        void OnTeamCreateCallback(Bellaria.Azure.Result<TeamData> result)
        {
            PopupManager.instance.CloseAllPopups();
            // Marked stale whether or not creation succeeded, so the rankings tab fetches again
            // the next time it opens.
            TeamRankingsTab.NeedsRefresh = true;

            if (result.Success)
            {
                if (OnTeamCreated != null)
                {
                    OnTeamCreated(result.Data);
                }
            }
            else
            {
                PopupManager.ShowNotification(string.Empty, result.Error.ToNiceFormat(), PopupType.Error);
            }

            // Runs after both success and failure.
            QuestManager.instance.Checker.TutorialQuestCheck(Enums.TutorialQuestType.JoinTeam);
        }

        private void OnTeamNameInputChange(string teamName)
        {
            SetCreateButtonState(teamName);
        }

        /// <summary>
        /// An empty name greys the button to half brightness and makes it non-interactable; any
        /// text restores white and enables it.
        /// </summary>
        private void SetCreateButtonState(string teamName)
        {
            if (!string.IsNullOrEmpty(teamName))
            {
                CreateTeamButton.interactable = true;
                CreateTeamButton.image.color = new Color(1.0f, 1.0f, 1.0f);
            }
            else
            {
                CreateTeamButton.image.color = new Color(0.5f, 0.5f, 0.5f);
                CreateTeamButton.interactable = false;
            }
        }

        private bool ValidateInfo()
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(TeamNameInputField.text))
            {
                isValid = false;
            }

            return isValid;
        }

    }
}
