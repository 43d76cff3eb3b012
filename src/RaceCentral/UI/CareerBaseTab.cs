using System.Collections.Generic;
using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Base of the career tabs (tour, cup, event): the race markers on the career map.
    /// </summary>
    public class CareerBaseTab : BaseTab
    {
        public Sprite UnselectedRaceMarker;

        protected List<MapMarkerItem> MapMarkersList = new List<MapMarkerItem>();

        /// <summary>
        /// Marks the marker of the track chosen last (GameManager.CurrentTrackId) as selected and
        /// every other one as not.
        /// </summary>
        public void RefreshMapMarkers()
        {
            foreach (MapMarkerItem marker in MapMarkersList)
            {
                marker.ToggleSelection(marker.MapPreview.MapData.Id == GameManager.CurrentTrackId);
            }
        }

        public void UnselectMapMarkers()
        {
            foreach (MapMarkerItem marker in MapMarkersList)
            {
                marker.ToggleSelection(false);
            }
        }
    }
}
