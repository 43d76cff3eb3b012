using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Introduces a boss with its reward; a boss of a league the player has not reached is locked.
    /// Joining loads the boss track and opens the garage.
    /// </summary>
    public class BossJoinDialog : BaseDialog
    {
        public Image BossImage;
        public Image BossNameImage;
        public Text BossNameText;
        public Text RewardText;
        public Text RewardCarText;
        public Button JoinButton;

        private Boss _boss;

        public void Initialize(Boss boss)
        {
            _boss = boss;
            BossImage.sprite = boss.BossSprite;
            BossNameImage.sprite = boss.BossNameSprite;
            BossNameText.text = boss.Name;
            RewardText.text = "+" + boss.GetRewardWithMultiplier;
            RewardCarText.text = boss.RewardCar != null ? boss.RewardCar.CarName : string.Empty;
            JoinButton.interactable = PlayerProgression.GetCurrentLeagueRank >= boss.BossId;
        }

        public void OnJoinButtonClicked()
        {
            GameManager.CurrentGameMode = Enums.GameModes.Boss;
            BossManager.Instance.GetBossData(_boss.BossId);
        }
    }
}
