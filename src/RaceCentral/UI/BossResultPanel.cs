/*
 * Drives the end-of-boss-race result panel: it picks the boss art, fills the reward cards, plays
 * the matching Animator state and sounds, and reveals the claim button after the cards flip. In
 * tutorial mode, OnEnable shows the first boss and grants and animates the tutorial reward itself.
 * Otherwise SetBossResultData must be called with the race outcome. ShowLevelItems and
 * ShowTutorialRewardItems flip the cards one after another and time the claim button from the same
 * stagger. Claiming returns to the menu through InGameUIManager.
 */
using System;
using System.Collections;
using Bellaria;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Bellaria.Localization;
using Random = UnityEngine.Random;

namespace RaceCentral.UI
{
    public class BossResultPanel : MonoBehaviour
    {
        public Image BossLeagueIcon;
        public Image BossName;
        public Image BossImage;
        public Image BossRewardCar;
        public Image Background;
        public GameObject ClaimButton;
        public Sprite[] Medals;
        public Sprite VictoryBackground;
        public Sprite LossBackground;
        public List RewardContainer;
        public RewardCardItem CarItem;
        public RewardCardItem MultiplierItem;
        public RewardCardItem CoinItem;
        private Animator animator;
        public global::System.Collections.Generic.List<RewardCardItem> Rewards;
        public global::System.Collections.Generic.List<RewardCardItem> TutorialRewards;

        /// <summary>
        /// Looks the component up again on every access rather than caching it.
        /// </summary>
        private Block3dModelsControl modelControl
        {
            get
            {
                return GetComponent<Block3dModelsControl>();
            }
        }

        private void OnEnable()
        {
            // Must be fetched before the tutorial branch, because SetTutorialFinishData plays an
            // animator state straight away.
            animator = GetComponent<Animator>();

            if (GameManager.CurrentGameMode == Enums.GameModes.Tutorial)
            {
                BossName.sprite = BossManager.Instance.Bosses[0].BossNameSprite;
                BossImage.sprite = BossManager.Instance.Bosses[0].BossSprite;
                SetTutorialFinishData();
            }
            else
            {
                BossName.sprite = BossManager.Instance.GetSelectedBossNameSprite;
                BossImage.sprite = BossManager.Instance.GetSelectedBossSprite; 
            }
        }

        private void InitUIElements()
        {
            RewardContainer.gameObject.SetActive(true);
            RewardContainer.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }

        public void SetBossResultData(bool paramWin)
        {
            if (paramWin)
            {
                Background.sprite = VictoryBackground;
                // Reward data is read from SelectedBoss before BeatBoss is told of the win; a loss
                // skips the rewards, BeatBoss and the fanfare.
                SetBossRewardData(BossManager.Instance.SelectedBoss);
                BossManager.Instance.BeatBoss(paramWin);
                PlayFanfareSound();
            }
            else
            {
                Background.sprite = LossBackground;
            }
           
            StartBossResultAnimation(paramWin);
        }

        public void SetTutorialFinishData()
        {
            Background.sprite = VictoryBackground;
            // Grants this fixed stats transaction as a gained reward each time the panel is
            // enabled in tutorial mode.
            PlayerProgression.UpdateStats(new StatsTransaction(0, 0, 200, 0), StatsChangeType.GainedReward, RaceCentral.Azure.Models.Item.Default);
            StartTutorialBossResultAnimation();
            PlayFanfareSound();
            Bellaria.GameServices.BellariaGameService.Instance.UnlockAchievement(Bellaria.GameServices.BellariaGameService.AchievementType.BossEugineer);
        }

        public void SetBossRewardData(Boss boss)
        {
            InitUIElements();
            // Everything below runs only for boss ids that have a league reward entry; for other
            // ids only the reward container is shown and enabled.
            if (Constants.LeagueReward.Length > boss.BossId)
            {
                if(boss.BossId < Medals.Length)
                {
                    // Boss ids beyond the medal array reuse the last medal.
                    BossLeagueIcon.sprite = Medals[boss.BossId];
                }
                else { BossLeagueIcon.sprite = Medals[Medals.Length - 1]; }
           
                modelControl.SetCarModelUI(BossRewardCar.gameObject, boss.RewardCar.CarCode, 0);
                CoinItem.ValueField.text = "+" + boss.GetRewardWithMultiplier;
                if (boss.BossId < Constants.LeagueReward.Length)
                {
                    // Shows the bonus above 100%: a reward of 1.25 gives 125 - 100 = "25%".
                    MultiplierItem.ValueField.text = ((Constants.LeagueReward[boss.BossId] * 100f) - 100f).ToString("f0") + "%";
                }
                else
                {
                    MultiplierItem.ValueField.text = (Constants.LeagueReward[Constants.LeagueReward.Length - 1] * 100f).ToString("f0") + "%";
                }
                MultiplierItem.RewardDescriptionText.text = BellariaLanguageManager.GetText("UI.BossJoinDialog.RewardCard");
                CarItem.RewardDescriptionText.text = BellariaLanguageManager.GetText("UI.BossJoinDialog.RewardCardCar");
            }
        }

        public void ShowLevelItems()
        {
            var duration = 0f;
            // Turns off the layout group that InitUIElements enabled, so it no longer positions
            // the cards while they flip.
            RewardContainer.GetComponent<HorizontalLayoutGroup>().enabled = false;
            for (int i = 0; i < Rewards.Count; i++)
            {
                // Card i starts after i * 0.5 s: three cards start at 0, 0.5 and 1.0 s, duration
                // ends at 1.5, and the claim button appears at 2.0 s.
                Rewards[i].FlipCard(duration);
                duration += .5f;
            }
            StartCoroutine(ActivateClaimButton(duration + .5f));
        }

        public void ShowTutorialRewardItems()
        {
            var duration = 0f;
            for (int i = 0; i < TutorialRewards.Count; i++)
            {
                TutorialRewards[i].FlipCard(duration);
                duration += .5f;
            }
            StartCoroutine(ActivateClaimButton(duration + .5f));
        }

        private IEnumerator ActivateClaimButton(float delay)
        {
            // WaitForSeconds runs on scaled time, so a timeScale of 0 holds the button back.
            yield return new WaitForSeconds(delay);
            ClaimButton.SetActive(true);
        }

        public void StartBossResultAnimation(bool victory)
        {
            if (victory)
            {
                // These state names must match states in the panel's Animator controller.
                animator.Play("BossResultPanel");
                GameSoundManager.instance.PlayBossBattleWin();
            }
            else
            {
                animator.Play("BossResultPanelLoss");
                GameSoundManager.instance.PlayBossBattleLose();
            }
        }

        public void StartTutorialBossResultAnimation()
        {
            animator.Play("BossResultPanelTutorial");
        }

        public void OnClaimButtonClicked()
        {
            InGameUIManager.instance.BackToMenuButton();
        }

        public void PlayPanelMoveSound()
        {
        }

        public void PlayFanfareSound()
        {
            GameSoundManager.instance.PlayFanfareSound(Enums.GameModes.Boss);
        }
    }
}
