/*
 * Shows a finished cup's placing and rewards and claims them from the mailbox. The server claim
 * comes first; only on success are the rewards, tickets included, added to the player's stats and
 * the result removed from the local mailbox list.
 */
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The result of a finished cup from the mailbox; claiming it pays the reward out.
    /// </summary>
    public class CupResultDialog : BaseDialog
    {
        public Text CupNameText;
        public Text PositionText;
        public Text ScoreText;
        public Text CoinsText;
        public Text ExperienceText;
        public Text LeaguePointsText;
        public Button ClaimButton;

        private CupResultData _cupResult;

        public void SetCupResultData(CupResultData cupResult)
        {
            _cupResult = cupResult;
            CupNameText.text = cupResult.Name;
            PositionText.text = cupResult.Position.ToString();
            ScoreText.text = cupResult.Score.ToString();
            CoinsText.text = "+" + cupResult.RewardData.Coins;
            ExperienceText.text = "+" + cupResult.RewardData.Experience;
            LeaguePointsText.text = "+" + cupResult.RewardData.LeaguePoints;
            ClaimButton.interactable = true;
        }

        public void OnClaimButtonClicked()
        {
            // Stays disabled until the server answers, so a second click cannot send the claim
            // twice; SetCupResultData enables it again.
            ClaimButton.interactable = false;
            RaceCentralClient.MailboxApi.TryClaimReward(_cupResult.RewardData.RewardId, ClaimCallback);
        }

        private void ClaimCallback(Result<string> result)
        {
            if (result.Success)
            {
                RewardData reward = _cupResult.RewardData;
                PlayerProgression.UpdateStats(new StatsTransaction(reward.Coins, reward.Tickets, reward.Experience, reward.LeaguePoints), StatsChangeType.GainedReward);
                GameManager.instance.Mailbox.CupResults.Remove(_cupResult);
            }
            // The dialog closes on failure too, and the result stays in the mailbox to be claimed
            // again.
            UIDialogManager.instance.CloseCupResult();
        }
    }
}
