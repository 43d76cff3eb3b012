/*
 * Copies the player's locally kept statistics into the profile texts when Initialize is called;
 * nothing updates later, so the caller must call Initialize again to refresh the numbers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Shows the statistics kept on the device (PlayerProgression.LocalPlayerStats).
    /// </summary>
    public class LocalStatsDisplay : MonoBehaviour
    {
        public Text BestWinningStreakText;
        public Text CreatedTracksText;
        public Text QuestsCompletedText;
        public Text TotalEarningsText;
        public Text TotalCostOfUpgradesText;
        public Text TotalCostOfBoughtCarsText;
        public Text MoneyEarnedFromTracksText;
        public Text TotalDistanceText;
        public Text DriftDistanceText;
        public Text TotalPlayTimeText;

        public void Initialize()
        {
            // One snapshot of LocalPlayerStats feeds every text.
            LocalStats stats = PlayerProgression.LocalPlayerStats;
            BestWinningStreakText.text = stats.bestWinningStreak.ToString();
            CreatedTracksText.text = stats.createdTracks.ToString();
            QuestsCompletedText.text = stats.questsCompleted.ToString();
            TotalEarningsText.text = stats.totalEarnings.ToString();
            TotalCostOfUpgradesText.text = stats.totalCostOfUpgrades.ToString();
            TotalCostOfBoughtCarsText.text = stats.totalCostOfBoughtCars.ToString();
            MoneyEarnedFromTracksText.text = stats.moneyEarnedFromTracks.ToString();
            // The "f0" format rounds to whole units, so a distance of 1234.6 shows as "1235".
            TotalDistanceText.text = stats.totalDistance.ToString("f0");
            DriftDistanceText.text = stats.driftDistance.ToString("f0");
            // Play time is formatted by GameManager.FloatToTime with the "#0:00:00" pattern.
            TotalPlayTimeText.text = GameManager.FloatToTime(stats.totalPlayTime, "#0:00:00");
        }
    }
}
