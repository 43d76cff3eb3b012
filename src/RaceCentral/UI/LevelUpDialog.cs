/*
 * Builds the level-up screen from a list of level rewards, showing the player's current level and
 * one reward card for each reward that has a type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Shows the new level and its rewards; UIDialogManager.CloseLevelUp grants them.
    /// </summary>
    public class LevelUpDialog : BaseDialog
    {
        public Text LevelText;
        public Transform RewardContainer;
        public RewardCardItem RewardCardPrefab;

        public void SetLevelUpData(List<LevelReward> rewards)
        {
            LevelText.text = PlayerProgression.CurrentUserLevel.ToString();
            // Old cards are removed first, so opening the dialog again does not pile up cards.
            RewardCardItem.Clear(RewardContainer);
            foreach (LevelReward reward in rewards)
            {
                // Rewards with no type or type None get no card.
                if (reward.LevelRewardType == null || reward.LevelRewardType == LevelRewardType.None)
                    continue;
                // A car reward shows the car, any other reward shows its amount with a plus sign.
                string value = reward.LevelRewardType == LevelRewardType.Car ? reward.NewCar : "+" + reward.RewardValue;
                RewardCardItem.Create(RewardCardPrefab, RewardContainer, value, reward.LevelRewardType.ToString());
            }
        }
    }
}
