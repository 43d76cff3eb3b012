/*
 * Both Initialize and UpdateStats call LocalStatsItem.Initialize, so refreshing the stats reruns
 * the same setup; OnEnable does nothing.
 */
using UnityEngine.UI;
using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Control the car stats tab
    /// </summary>
    public class StatsTab : BaseTab
    {
        public LocalStatsDisplay LocalStatsItem;

        private void OnEnable()
        {
        }

        public void Initialize()
        {
            LocalStatsItem.Initialize();
        }


        public void UpdateStats()
        {
            LocalStatsItem.Initialize();
        }
    }
}
