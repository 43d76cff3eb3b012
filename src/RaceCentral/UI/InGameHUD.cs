using System;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The race HUD: touch controls, speedometer, drift score and the pause panel.
    /// </summary>
    public class InGameHUD : MonoBehaviour
    {
        /// <summary>
        /// Raised with the player's event session position once the server has placed the lap.
        /// </summary>
        public static event Action<int> OnEventResultCallback;

        public GameObject InGamePanel;
        public GameObject PausePanel;
        public GameObject Controls;
        public GameObject EventPanel;
        public SpeedOMeter SpeedOMeter;

        public DriftscorePanel DriftScorePrefab;
        public Transform DriftScoreContainer;

        private DriftscorePanel _driftScore;

        public static void EventResultUpdated(int position)
        {
            if (OnEventResultCallback != null)
                OnEventResultCallback(position);
        }

        public void InitHud(Enums.GameModes gameMode)
        {
            InGamePanel.SetActive(true);
            PausePanel.SetActive(false);
            Controls.SetActive(true);
            EventPanel.SetActive(gameMode == Enums.GameModes.Event);
        }

        public void HideControls()
        {
            Controls.SetActive(false);
            HideDriftScore();
        }

        public void TogglePause(bool pause)
        {
            PausePanel.SetActive(pause);
            Controls.SetActive(!pause);
        }

        /// <summary>
        /// Starts a new drift score panel unless one is still counting.
        /// </summary>
        public void ShowDriftscore()
        {
            if (_driftScore == null || !_driftScore.Showing)
            {
                _driftScore = Instantiate(DriftScorePrefab.gameObject).GetComponent<DriftscorePanel>();
                _driftScore.transform.SetParent(DriftScoreContainer, false);
                _driftScore.gameObject.SetActive(true);
            }
        }

        public void UpdateDriftScore(float score)
        {
            if (_driftScore != null)
                _driftScore.UpdateDriftScore(score);
        }

        /// <summary>
        /// Ends the counting panel; it shows its feedback and removes itself.
        /// </summary>
        public void HideDriftScore()
        {
            if (_driftScore != null && _driftScore.Showing)
                _driftScore.EndAnimation();
            _driftScore = null;
        }
    }
}
