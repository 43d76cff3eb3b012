/*
 * Shows a small panel with the rewards for one tour tier, lined up with that tier's level marker
 * on the career tour progress bar. Show animates the panel in. Hide animates it out and
 * deactivates it only when the animation's callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TourCompactInfo : MonoBehaviour {

	public Text CoinText;
	public Text LeaguePointsText;
	public Text ExperienceText;
	
	DialogAnimation Animation = new DialogAnimation();
	
	public void Show(int tier)
	{
		gameObject.SetActive(true);
		Animation.Show(gameObject);



		// Marker order is reversed against the tier index: tier 0 reads
		// OverallProgressTierLevels[3] and tier 3 reads [0]. Only the Y position is taken.
		float Y = UIManager.instance.GetMenu<RaceCentral.UI.CareerMenu>().GetTab<RaceCentral.UI.CareerTourTab>().TourProgressBar.OverallProgressTierLevels[3-tier].anchoredPosition.y;

		GetComponent<RectTransform>().anchoredPosition = new Vector2( GetComponent<RectTransform>().anchoredPosition.x, Y);


        // Coins are scaled by the combined coin multiplier and the other two values by the reward
        // multiplier, each truncated to int.
        CoinText.text =
			((int)(RaceCentralClient.Config.TourFinishRewardCoins[tier] * PlayerProgression.MultiplierData.CoinMultipliersCombined)).ToString();
		ExperienceText.text =
			((int)(RaceCentralClient.Config.TourFinishRewardExperiences[tier] * PlayerProgression.MultiplierData.RewardMultiplier)).ToString();
		LeaguePointsText.text =
			((int)(RaceCentralClient.Config.TourFinishRewardLeaguePoints[tier] * PlayerProgression.MultiplierData.RewardMultiplier)).ToString();
	}
	
	public void Hide()
	{
		DG.Tweening.TweenCallback callback  = () => SetActiveObj();
		Animation.Hide(gameObject, callback);
	}
	
	void SetActiveObj()
	{
		gameObject.SetActive(false);
	}
}
