/*
 * Fills a team header with the team name, the avatar sprite looked up by its code, a localized
 * members line such as "3/10", and a localized points line that holds the score.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Localization;

namespace RaceCentral.UI
{
    public class TeamContainerHeader : MonoBehaviour
    {
        public Image TeamAvatarImage;
        public Text TeamNameText;
        public Text MembersCountText;
        public Text ScoreLabelText;
        public Text ScoreText;

        public void Init(string teamName, string avatarCode, int membersCount, int maxMembers, int score)
        {
            TeamNameText.text = teamName;
            TeamAvatarImage.sprite = AvatarManager.instance.GetTeamAvatar(avatarCode);
            // With 3 members and a maximum of 10, this reads as the localized members word, a
            // space, then "3/10".
            MembersCountText.text = BellariaLanguageManager.GetText("Common.Members") + " " + membersCount.ToString() + "/" + maxMembers.ToString();
            ScoreLabelText.text = BellariaLanguageManager.GetText("Common.Points") + ": " + score.ToString();
        }
    }
}
