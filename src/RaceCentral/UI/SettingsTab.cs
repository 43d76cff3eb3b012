/*
 * Drives the settings panel. When the object is enabled, it lays out the platform-service buttons,
 * shows the sound and music state as sprites, fills the nickname and version texts, and subscribes
 * to player-update and Facebook login/logout events. OnDisable removes those subscriptions again,
 * so enable and disable must stay paired or handlers would stack. Button handlers forward to the
 * dialog manager, the sound manager, the game-service singleton or the stats API. The sound
 * toggles save their new state through UpdateSoundButtons, and the support handler builds a mailto
 * link whose parts are escaped by MyEscapeURL.
 */
namespace RaceCentral.UI
{
    using Bellaria;
    using Bellaria.Azure;
    using Bellaria.Facebook;
    using Bellaria.GameServices;
    using RaceCentral;
    using RaceCentral.Azure.Models;
    using global::System;
    using UnityEngine;
    using UnityEngine.UI;

    public class SettingsTab : BaseTab
    {
        [Header("Containers")]
        public GameObject   ButtonContainer;
        /// <summary>
        /// Its spacing is switched to LayoutSpacingTight when the Google branch of
        /// SetButtonsContainer shows the service, achievement and leaderboard buttons.
        /// </summary>
        public HorizontalLayoutGroup    ServiceGroup;
        public float                    LayoutSpacingTight;
        public float                    LayoutSpacingSparse;

        [Header("Buttons")]
        public Image    MusicButton;
        public Image    SoundButton;
        public Button   ChangeNicknameButton;
        public Button   AchievementButton;
        public Button   LeaderboardButton;
        public Button   GoogleServiceButton;
        public Button   IosServiceButton;
        public Button   RestoreButton;

        [Header("Headers")]
        public Text NickNameText;
        public Text TextVersionNumber;
        public Text ServicesHeaderText;
        public Sprite SoundON;
        public Sprite SoundOFF;
        public Sprite MusicON;
        public Sprite MusicOFF;
        public GameObject NewMessagesCircle;

        private void OnEnable()
        {
            // The first argument is always true here, so the Google layout is always chosen on
            // enable. The Authenticated flag only decides the connected or disabled sprite and
            // whether achievements and leaderboards can be clicked.
            this.SetButtonsContainer(true, BellariaGameService.Instance.Authenticated);
            UpdateSoundButtons();
            // The listener is added in code, so OnDisable must remove it. Otherwise each re-enable
            // would add another copy, and one click would toggle the name dialog once per copy.
            ChangeNicknameButton.onClick.AddListener(this.OnChangeNicknameClick);

            // Keeps NickNameText current while the tab is open. The same handler is detached in
            // OnDisable.
            RaceCentralClient.OnPlayerUpdateEvent += this.UpdatePlayerName;

            FacebookUtil.OnLogout += FacebookLogoutHandler;
            FacebookUtil.OnLogin += FacebookLoginHandler;

            // The nickname is filled once here so the text is correct before any player-update
            // event arrives.
            NickNameText.text = RaceCentralClient.CurrentPlayer.Nickname;

            // The version text reference is optional in the scene. When it is missing, the step is
            // skipped instead of throwing.
            if (TextVersionNumber != null)
            {
                TextVersionNumber.text = Bellaria.Azure.MobileApp.VersionString;
            }

            // This only ever turns the button on. Nothing in this class deactivates it, so its
            // starting visibility comes from the scene.
            if (FacebookUtil.Connected)
            {
                ChangeNicknameButton.gameObject.SetActive(true);
            }

            NewMessagesCircle.SetActive(GameManager.IsNewMessages);

            // Restore stays clickable until BackupManager reports that a restore has happened.
            RestoreButton.interactable = !BackupManager.Restored;
        }

        /// <summary>
        /// Each += in OnEnable has a matching -= here, so a disabled tab receives no callbacks.
        /// </summary>
        private void OnDisable()
        {
            ChangeNicknameButton.onClick.RemoveListener(this.OnChangeNicknameClick);
            RaceCentralClient.OnPlayerUpdateEvent -= this.UpdatePlayerName;
            FacebookUtil.OnLogout -= FacebookLogoutHandler;
            FacebookUtil.OnLogin -= FacebookLoginHandler;
        }

        public void ToggleSound()
        {
            // Both branches flip the flag and then call UpdateSoundButtons, which refreshes the
            // icon and also writes the new value to PlayerPrefs.
            if (SoundManager.SFXEnabled)
            {
                SoundManager.SFXEnabled = false;
                UpdateSoundButtons();
            }
            else
            {
                SoundManager.SFXEnabled = true;
                UpdateSoundButtons();
            }
        }

        public void ToggleMusic()
        {
            if (SoundManager.MusicEnabled)
            {
                SoundManager.MusicEnabled = false;
                UpdateSoundButtons();
            }
            else
            {
                SoundManager.MusicEnabled = true;
                UpdateSoundButtons();
            }
        }

        public void OnCreditsButtonClick()
        {
            UIDialogManager.instance.ToggleCreditsDialog();
        }

        /// <summary>
        /// Reads both icons and both PlayerPrefs entries from SoundManager's current flags, which
        /// makes it the save step after each toggle. The values are stored as the strings TRUE and
        /// FALSE.
        /// </summary>
        private void UpdateSoundButtons()
        {
            if (SoundManager.SFXEnabled)
            {
                this.SoundButton.sprite = this.SoundON;
                PlayerPrefs.SetString(Constants.SFX_ENABLED,"TRUE");
            }
            else
            {
                this.SoundButton.sprite = this.SoundOFF;
                PlayerPrefs.SetString(Constants.SFX_ENABLED,"FALSE");
            }
            if (SoundManager.MusicEnabled)
            {
                this.MusicButton.sprite = this.MusicON;
                PlayerPrefs.SetString(Constants.MUSIC_ENABLED,"TRUE");
            }
            else
            {
                this.MusicButton.sprite = this.MusicOFF;
                PlayerPrefs.SetString(Constants.MUSIC_ENABLED,"FALSE");
            }
        }


        /// <summary>
        /// fbId is not used. A login only makes the nickname button visible.
        /// </summary>
        private void FacebookLoginHandler(String fbId)
        {
            this.ChangeNicknameButton.gameObject.SetActive(true);
        }

        private void FacebookLogoutHandler()
        {
            this.ChangeNicknameButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// googleService picks which platform's controls are visible. connected picks the service
        /// button's sprite from that button's own SpriteState: the pressed sprite means connected
        /// and the disabled sprite means not connected. Example: (true, false) shows the Google,
        /// achievement and leaderboard buttons with the disabled sprite and makes the last two
        /// non-interactable.
        /// </summary>
        private void SetButtonsContainer(bool googleService, bool connected)
        {
            if (googleService)
            {
                // set the google stuff active and Ios off
                GoogleServiceButton.gameObject.SetActive(true);
                IosServiceButton.gameObject.SetActive(false);
                AchievementButton.gameObject.SetActive(true);
                LeaderboardButton.gameObject.SetActive(true);

                ServiceGroup.spacing = LayoutSpacingTight;

                if (connected)              // android google service is connected
                {
                    GoogleServiceButton.image.sprite = GoogleServiceButton.spriteState.pressedSprite;  // change the image to connected
                    AchievementButton.interactable = true;
                    LeaderboardButton.interactable = true;
                }
                else                        // is not connected show not connected status
                {
                    GoogleServiceButton.image.sprite = GoogleServiceButton.spriteState.disabledSprite;
                    AchievementButton.interactable = false;
                    LeaderboardButton.interactable = false;
                }
            }
            else
            {
                // On the iOS branch, achievements and leaderboards are hidden and reached through
                // the iOS service button instead. ServiceGroup spacing is left unchanged.
                GoogleServiceButton.gameObject.SetActive(false);
                IosServiceButton.gameObject.SetActive(true);
                AchievementButton.gameObject.SetActive(false);
                LeaderboardButton.gameObject.SetActive(false);

                if(connected) // ios is on can show achievements
                {
                    IosServiceButton.image.sprite = IosServiceButton.spriteState.pressedSprite;
                }
                else
                {
                    IosServiceButton.image.sprite = IosServiceButton.spriteState.disabledSprite;
                }
            }
        }

        public void OnChangeNicknameClick()
        {
            UIDialogManager.instance.ToggleNameChangeDialog();
        }

        public void btnAdvancedClick()
        {
            UIDialogManager.instance.ToggleAdvancedSettingsDialog();
        }

        /// <summary>
        /// Handler for the player-update event. It replaces the shown nickname with the updated
        /// player's nickname.
        /// </summary>
        private void UpdatePlayerName(Player player)
        {
            NickNameText.text = player.Nickname;
        }

        public void OpenBellariaPrivacyLink()
        {
            Application.OpenURL("http://www.studio.example/");
        }

        /// <summary>
        /// Calls the stats cheat endpoint with 1000 in the third argument and zeros in the others.
        /// </summary>
        public void OnExpButtonClicked()
        {
            RaceCentralClient.StatsApi.CheatStats(0, 0, 1000, 0);
        }
		
        public void OnLPButtonClicked()
        {
            // Requests exactly the league points the player still needs for the next league rank,
            // passed as the fourth argument.
            var league_points = PlayerProgression.LpNeededNextLeagueRank;
            RaceCentralClient.StatsApi.CheatStats(0, 0, 0, league_points);
        }

        /// <summary>
        /// The layout is updated right away with the requested state, without waiting for a result
        /// from the service. The next OnEnable reapplies it from Authenticated.
        /// </summary>
        public void OnGoogleServiceButtonPressed()
        {
            if(BellariaGameService.Instance.Authenticated == false)
            {
                BellariaGameService.Instance.ConnectToServiceByButton();
                // change the button sprite to connected version
                this.SetButtonsContainer(true, true);
            }
            else
            {
                BellariaGameService.Instance.DisconnectFromService();
                // change the button sprite back to default
                this.SetButtonsContainer(true, false);
            }
        }

        public void OnIosServiceButtonPressed()
        {
            Achievements.CheckAllAchievements();
            BellariaGameService.Instance.DisplayAchievements();
        }

        public void OnAchievementsButtonClicked()
        {
            Achievements.CheckAllAchievements();
            BellariaGameService.Instance.ShowServiceAchievementsUI();
        }

        public void OnLeaderboardButtonClicked()
        {
            // Submits the current league points before opening the leaderboard UI, so a score is
            // sent every time the board is viewed.
            BellariaGameService.Instance.InsertToLeaderboards(PlayerProgression.LeaguePoints);
            BellariaGameService.Instance.ShowServiceLeaderboardsUI();
        }

        public void OnMessagesButtonClicked()
        {
            UIDialogManager.instance.ToggleServerMessageDialog();
            // Hides the new-messages marker once the dialog is toggled. OnEnable shows it again
            // whenever GameManager.IsNewMessages is set.
            NewMessagesCircle.SetActive(false);
        }

        public void OnSupportButtonClicked()
        {
            var email = "support@studio.example";
            // The subject and body are escaped separately so that spaces, newlines and the colon
            // survive as query parameters of the mailto link.
            var subject = MyEscapeURL("Built for Speed Support request - AccountId: " + RaceCentralClient.CurrentPlayer.Id);
            // The body carries the account ID plus the device model and OS from Unity's
            // SystemInfo, between two underscore rules, and leaves space below for the user's
            // message.
            var body =  MyEscapeURL("________________________________" + "\n\n" + 
                        "Please Do Not Remove or Modify This Info" + "\n\n" + 
                        "Account ID: " + RaceCentralClient.CurrentPlayer.Id + "\n\n" + 
                        "Model: " + SystemInfo.deviceModel + "\n\n" + 
                        "OS: " + SystemInfo.operatingSystem + "\n\n" + 
                        "________________________________" + "\n\n" + 
                        "Please Enter your message here" + "\n");

            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        public void OnRestoreButtonClicked()
        {
            Debug.Log("cliilicck");
            BackupManager.Restore();
        }
        string MyEscapeURL (string url)
        {
            return WWW.EscapeURL(url).Replace("+","%20");
        }
    }
}
