using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// The result of a test drive in the track editor: the track's value and the publish button.
    /// </summary>
    public class TrackEditorResultUI : MonoBehaviour
    {
        public TrackValueContainer TrackValueContainer;
        public GameObject PublishButton;

        private void OnEnable()
        {
            TrackValueContainer.SetTrackValueBar(GameManager.SendTrackValues.TrackValue, GameManager.SendTrackValues.TrackValueCards);
        }
    }
}
