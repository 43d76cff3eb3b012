/*
 * Shows the reward cards of a quest, login bonus or purchase and pays out on claim.
 * SetQuestRewardData must run first, as it stores the reward and the action. Claiming adds coins
 * and tickets and any track blocks, except for a purchase reward, whose amounts are not added
 * here. Then the dialog closes and the action runs.
 */
using System;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Shows the cards of a quest, login bonus or purchase reward. Claiming grants the quest and
    /// login rewards (a purchase has already been paid out) and then runs the caller's action.
    /// </summary>
    public class QuestRewardDialog : BaseDialog
    {
        public Text HeaderText;
        public Transform RewardContainer;
        public RewardCardItem RewardCardPrefab;

        private Enums.RewardScreenTypes _rewardType;
        private ClientRewardData _rewardData;
        private Action _executable;

        public void SetQuestRewardData(Enums.RewardScreenTypes rewardType, ClientRewardData rewardData, Action executable)
        {
            _rewardType = rewardType;
            _rewardData = rewardData;
            _executable = executable;

            // The header shows the reward screen type's name.
            HeaderText.text = rewardType.ToString();
            // Existing cards are removed first so reopening does not stack them.
            RewardCardItem.Clear(RewardContainer);
            foreach (ClientCardData card in rewardData.Cards)
            {
                // A car card shows the car code, any other card its amount with a plus sign.
                string value = card.Type == LevelRewardType.Car ? card.RewardCarCode : "+" + card.Amount;
                RewardCardItem.Create(RewardCardPrefab, RewardContainer, value, card.Type.ToString());
            }
        }

        public void OnClaimButtonClicked()
        {
            // For a purchase reward nothing is added to the stats or track blocks here.
            if (_rewardType != Enums.RewardScreenTypes.IAP)
            {
                PlayerProgression.UpdateStats(new StatsTransaction(_rewardData.Coins, _rewardData.Tickets), StatsChangeType.GainedReward);
                foreach (ClientCardData card in _rewardData.Cards)
                {
                    // Of the cards, only track block cards add anything here; coins and tickets
                    // come from the reward's totals above.
                    if (card.Type == LevelRewardType.TrackBlock)
                        PlayerProgression.AddNewTrackBlock(card.TrackBlockNum, card.TrackBlockType, card.Amount);
                }
            }

            UIDialogManager.instance.CloseQuestRewardDialog();
            if (_executable != null)
                _executable();
        }
    }
}
