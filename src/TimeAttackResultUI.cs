using RaceCentral;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward screen after a tour race: the tier reached with its coins, experience and league
/// points, and the new record notice.
/// </summary>
public class TimeAttackResultUI : MonoBehaviour
{
    public Image TierImage;
    public Sprite[] TierSprites;
    public GameObject[] TierHighlights;
    public Text CoinsText;
    public Text ExperienceText;
    public Text LeaguePointsText;
    public GameObject NoRewardsText;
    public GameObject LevelUpIndicator;
    public GameObject GlobalRecordNotifier;
    public GameObject PersonalRecordNotifier;
    public GameObject RecordBlink;

    private int _oldLevel;

    /// <summary>
    /// Remembers the level before the race's experience is granted.
    /// </summary>
    public void CacheCurrentProgression()
    {
        _oldLevel = PlayerProgression.CurrentUserLevel;
    }

    public void SetTierPlayerItemInfo(int tier)
    {
        for (int i = 0; i < TierHighlights.Length; i++)
            TierHighlights[i].SetActive(i == tier);
    }

    /// <summary>
    /// Shows the config's rewards of the tier; a time slower than every tier gets none.
    /// </summary>
    public void SetRewardTierValues(RewardTier tier)
    {
        int index = (int)tier;
        NoRewardsText.SetActive(false);
        if (index >= TierSprites.Length)
        {
            SetNoRewardsFinishValues();
            return;
        }

        TierImage.sprite = TierSprites[index];
        CoinsText.text = "+" + TierCoins(index);
        ExperienceText.text = "+" + RaceCentralClient.Config.TourRewardExperiences[index];
        LeaguePointsText.text = "+" + RaceCentralClient.Config.TourRewardLeaguePoints[index];
        LevelUpIndicator.SetActive(PlayerProgression.CurrentUserLevel > _oldLevel);
    }

    /// <summary>
    /// The coins a tour race pays for the tier: the config's reward times the coin multipliers.
    /// </summary>
    public static int TierCoins(int tier)
    {
        return (int)(RaceCentralClient.Config.TourRewardCoins[tier] * PlayerProgression.MultiplierData.CoinMultipliersCombined);
    }

    public void SetNoRewardsFinishValues()
    {
        CoinsText.text = "0";
        ExperienceText.text = "0";
        LeaguePointsText.text = "0";
        NoRewardsText.SetActive(true);
    }

    public void SetNewRecordNotifier(Enums.TimeAttackResults resultType)
    {
        GlobalRecordNotifier.SetActive(resultType == Enums.TimeAttackResults.GlobalRecord);
        PersonalRecordNotifier.SetActive(resultType == Enums.TimeAttackResults.PersonalRecord);
        SetRecordBlinkActive(resultType == Enums.TimeAttackResults.GlobalRecord || resultType == Enums.TimeAttackResults.PersonalRecord);
    }

    public void SetRecordBlinkActive(bool active)
    {
        RecordBlink.SetActive(active);
    }
}
