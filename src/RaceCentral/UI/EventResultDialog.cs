/*
 * Shows a finished event's position, time and rewards and claims them from the mailbox. The claim
 * goes to the server first. Only a successful answer adds the rewards to the player's stats,
 * records the position in the event history and removes the result from the local mailbox list.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The result of a finished event from the mailbox; claiming it pays the reward out and adds
    /// the position to the player's event history.
    /// </summary>
    public class EventResultDialog : BaseDialog
    {
        public Text EventNameText;
        public Text PositionText;
        public Text TimeText;
        public Text CoinsText;
        public Text ExperienceText;
        public Text LeaguePointsText;
        public Button ClaimButton;

        private EventResultData _eventResult;

        public void SetEventResultData(EventResultData eventResult)
        {
            _eventResult = eventResult;
            EventNameText.text = eventResult.Name;
            PositionText.text = eventResult.Position.ToString();
            TimeText.text = GameManager.FloatToTime(eventResult.Time, Enums.TIMEFORMAT_MINUTE_SECOND_MILLISECOND);
            CoinsText.text = "+" + eventResult.RewardData.Coins;
            ExperienceText.text = "+" + eventResult.RewardData.Experience;
            LeaguePointsText.text = "+" + eventResult.RewardData.LeaguePoints;
            ClaimButton.interactable = true;
        }

        public void OnClaimButtonClicked()
        {
            // Stays disabled while the claim is pending, so it is sent only once;
            // SetEventResultData enables it again.
            ClaimButton.interactable = false;
            RaceCentralClient.MailboxApi.TryClaimReward(_eventResult.RewardData.RewardId, ClaimCallback);
        }

        private void ClaimCallback(Result<string> result)
        {
            if (result.Success)
            {
                RewardData reward = _eventResult.RewardData;
                PlayerProgression.UpdateStats(new StatsTransaction(reward.Coins, reward.Tickets, reward.Experience, reward.LeaguePoints), StatsChangeType.GainedReward);
                // The time recorded is when the claim succeeded, not when the event ended.
                PlayerProgression.SetEventStatsPosition(_eventResult, DateTime.UtcNow);
                GameManager.instance.Mailbox.EventResults.Remove(_eventResult);
            }
            // The dialog closes on failure as well; the unclaimed result stays in the mailbox for
            // a later try.
            UIDialogManager.instance.CloseEventResult();
        }
    }
}
