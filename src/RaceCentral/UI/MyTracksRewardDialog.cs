/*
 * Shows what a published track's reward pays and claims it from the mailbox service by reward id.
 * SetMyTracksRewardData must run first, as it stores the reward and the action to run afterwards.
 * Only a successful claim adds the amounts to the player's stats. The dialog then closes and the
 * action runs whether the claim worked or not.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The gift reward of a published track; claiming it at the server pays it out, then the
    /// caller's action runs.
    /// </summary>
    public class MyTracksRewardDialog : BaseDialog
    {
        public Text CoinsText;
        public Text TicketsText;
        public Text ExperienceText;
        public Text LeaguePointsText;
        public Button ClaimButton;

        private RewardData _reward;
        private Action _callback;

        public void SetMyTracksRewardData(RewardData reward, Action callback)
        {
            _reward = reward;
            _callback = callback;
            CoinsText.text = "+" + reward.Coins;
            TicketsText.text = "+" + reward.Tickets;
            ExperienceText.text = "+" + reward.Experience;
            LeaguePointsText.text = "+" + reward.LeaguePoints;
            // The button is enabled again here because the last claim left it disabled.
            ClaimButton.interactable = true;
        }

        public void OnClaimButtonClicked()
        {
            // Disabling the button stops a second claim request while the first is still pending.
            ClaimButton.interactable = false;
            RaceCentralClient.MailboxApi.TryClaimReward(_reward.RewardId, ClaimCallback);
        }

        private void ClaimCallback(Result<string> result)
        {
            // The local stats change only when the server confirms the claim, recorded as a gained
            // reward for the track reward claim.
            if (result.Success)
                PlayerProgression.UpdateStats(new StatsTransaction(_reward.Coins, _reward.Tickets, _reward.Experience, _reward.LeaguePoints), StatsChangeType.GainedReward, Item.TrackRewardClaim);
            UIDialogManager.instance.CloseMyTrackReward();
            if (_callback != null)
                _callback();
        }
    }
}
