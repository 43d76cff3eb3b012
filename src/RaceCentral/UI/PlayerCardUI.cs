/*
 * Fills a player card with either the local player's or another player's details. The local name,
 * level and league points come from GameManager and PlayerProgression through UpdateUserInfo and
 * its overloads. Cup and tour statistics come from a fetched PublicPlayer result.
 * SetClickedPlayerInfo builds the whole card from a fetched player instead, including level,
 * avatar and points. Both paths open the stats tray once the data is written.
 */
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;
using Bellaria.Facebook;
using RaceCentral.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    public class PlayerCardUI : MonoBehaviour
    {
        /// <summary>
        /// Opened through TogglePlayerCardTexts; nothing in this class closes it.
        /// </summary>
        public GameObject PlayerCardTray;

        public Image PlayerAvatar;
        public Image LeagueIcon;

        public Text LeaguePointsText;
        public Text PlayerLevelText;
        public Text UserNameText;

        //Cup Report Card texts
        public Text Cup1stPlaces;
        public Text Cup2ndPlaces;
        public Text Cup3rdPlaces;
        public Text CupsTotal;

        //Tour Report Card texts
        public Text GoldTiers;
        public Text SilverTiers;
        public Text BronzeTiers;
        public Text ConsolationTiers;
        public Text TimeAttacksTotal;

        void OnEnable()
        {
        }

        void TogglePlayerCardTexts(bool open)
        {
            PlayerCardTray.SetActive(open);
        }

        /// <summary>
        /// Refreshes the local name, level and points whether or not the request worked. Stats are
        /// written and the tray opened only on success, so after a failure the tray keeps whatever
        /// state and numbers it had before.
        /// </summary>
        public void GamerCardCallback(Result<PublicPlayer> result)
        {
            UpdateUserInfo();
            if (result.Success)
            {
                SetPlayerStats(result);
                TogglePlayerCardTexts(true);
            }
        }

        public void SetCurrentUserAvatar()
        {
            // The three avatar setters differ only in where the sprite comes from: AvatarManager's
            // current avatar or a sprite handed in.
            PlayerAvatar.sprite = AvatarManager.instance.CurrentAvatar;
        }

        public void ChangePicture(Sprite newAvatar)
        {
            PlayerAvatar.sprite = newAvatar;
        }

        public void SetFacebookPictureReady(Sprite picture)
        {
            PlayerAvatar.sprite = picture;
        }

        public void SetLeaguePointsText()
        {
            // For example, 1200 league points shows as "1200 LP".
            LeaguePointsText.text = PlayerProgression.LeaguePoints.ToString() + " LP";
        }

        public void SetUserNameText()
        {
            UserNameText.text = GameManager.Nickname;
        }

        public void SetUserLevelText()
        {
            PlayerLevelText.text = "LVL. " + PlayerProgression.CurrentUserLevel.ToString();
        }

        /// <summary>
        /// Expects a result with Data filled in; it reads Data directly and does not check Success.
        /// </summary>
        public void SetPlayerStats(Result<PublicPlayer> stats)
        {
            CupsTotal.text = stats.Data.CupsFinishedTotal.ToString();
            Cup1stPlaces.text = stats.Data.Cup1stPlaces.ToString();
            Cup2ndPlaces.text = stats.Data.Cup2ndPlaces.ToString();
            Cup3rdPlaces.text = stats.Data.Cup3rdPlaces.ToString();

            TimeAttacksTotal.text = stats.Data.ToursTotalCount.ToString();
            GoldTiers.text = stats.Data.TourGoldTiers.ToString();
            SilverTiers.text = stats.Data.TourSilverTiers.ToString();
            BronzeTiers.text = stats.Data.TourBronzeTiers.ToString();
            ConsolationTiers.text = stats.Data.TourConsolationTiers.ToString();
        }

        public void UpdateUserInfo()
        {
            SetLeaguePointsText();
            SetUserNameText();
            SetUserLevelText();
        }

        /// <summary>
        /// The login result is ignored; the texts come from PlayerProgression and GameManager,
        /// exactly as in the parameterless overload.
        /// </summary>
        public void UpdateUserInfo(LoginPlayerResult loginResult)
        {
            SetLeaguePointsText();
            SetUserNameText();
            SetUserLevelText();
        }

        /// <summary>
        /// The player argument is ignored as well; same output as the parameterless overload.
        /// </summary>
        public void UpdateUserInfo(Player player)
        {
            SetLeaguePointsText();
            SetUserNameText();
            SetUserLevelText();
        }

        /// <summary>
        /// Uses only the fetched data, not local progression. The level is computed from the other
        /// player's experience through PlayerProgression.GetPlayerLevel.
        /// </summary>
        public void SetClickedPlayerInfo(Result<PublicPlayer> playerInfo)
        {
            SetPlayerStats(playerInfo);

            UserNameText.text = playerInfo.Data.Nickname;
            PlayerLevelText.text = "LVL. " + PlayerProgression.GetPlayerLevel(playerInfo.Data.Experience).ToString();
            // The returned sprite is shown at once. ChangePicture is handed over as a callback,
            // and it sets PlayerAvatar whenever it is invoked.
            PlayerAvatar.sprite =   AvatarManager.instance.GetPlayerAvatar(playerInfo.Data.AvatarCode,
                                                                            playerInfo.Data.FacebookId,
                                                                            80,
                                                                            ChangePicture);
            LeaguePointsText.text = playerInfo.Data.LeaguePoints.ToString() + " LP";

            TogglePlayerCardTexts(true);
        }
    }
}
