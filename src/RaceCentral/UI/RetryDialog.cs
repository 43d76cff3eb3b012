/*
 * Offers a retry of a race, paid with tickets or free after a rewarded ad. Initialize must run
 * first, storing the paid and free actions, whether the player can pay, and the ticket cost.
 * Without enough tickets the retry button opens the ticket conversion dialog for the tickets that
 * are missing. The ad path subscribes to AdsSystem.AdFinishedEvent only while it waits for an ad.
 */
using System;
using Bellaria.AdsSystem;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Offers a retry of a race already driven: paid with tickets, or free after watching an ad.
    /// Without enough tickets the retry button leads to the ticket dialog.
    /// </summary>
    public class RetryDialog : BaseDialog
    {
        public Text RetryCostText;
        public Button RetryButton;

        private Action _executable;
        private Action _executableNoCost;
        private bool _playerHasCurrency;
        private int _retryCost;

        public void Initialize(Action executable, Action executableNoCost, bool playerHasCurrency, int retryCost)
        {
            _executable = executable;
            _executableNoCost = executableNoCost;
            _playerHasCurrency = playerHasCurrency;
            _retryCost = retryCost;

            RetryCostText.text = retryCost.ToString();
            // The color only shows whether the player can pay; the button stays clickable, and the
            // click decides what happens.
            RetryButton.image.color = playerHasCurrency ? enabledColor : disabledColor;
        }

        private void OnDisable()
        {
            AdsSystem.AdFinishedEvent -= AdFinished;
        }

        public void OnRetryButtonClicked()
        {
            if (_playerHasCurrency)
            {
                UIDialogManager.instance.CloseRetry();
                _executable();
            }
            else
            {
                // The amount asked for is the shortfall: a cost of 5 with 2 tickets asks for 3.
                UIDialogManager.instance.ToggleTicketConvert(false, _retryCost - PlayerProgression.Tickets);
            }
        }

        public void OnWatchAdButtonClicked()
        {
            AdsSystem.AdFinishedEvent -= AdFinished;
            // Removing before adding keeps one subscription when the button is tapped again, so
            // one finished ad starts one retry.
            AdsSystem.AdFinishedEvent += AdFinished;
            FindObjectOfType<AdsSystem>().ShowRewardedAdByPlacement(AdsSystem.AdPlacement.RaceRetry);
        }

        private void AdFinished()
        {
            AdsSystem.AdFinishedEvent -= AdFinished;
            UIDialogManager.instance.CloseRetry();
            // The free action runs after the dialog has closed.
            _executableNoCost();
        }
    }
}
