/*
 * Offers a track's income either as it is or doubled after a rewarded ad, and hands the chosen
 * amount back through the callback given to Initialize. Initialize must run first, since it stores
 * the amount and callback that both claim paths use. The ad path listens to the static
 * AdsSystem.AdFinishedEvent only while the dialog is enabled, and the handler removes itself on
 * the first finished ad.
 */
using System;
using Bellaria.AdsSystem;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Claims a track's income: as it is, or doubled after watching an ad.
    /// </summary>
    public class IncomeDoubleDialog : BaseDialog
    {
        public Text CoinsText;
        public Text DoubleCoinsText;

        private string _mapId;
        private int _coins;
        private Action<int> _callback;

        public void Initialize(string mapId, int coins, Action<int> callback)
        {
            _mapId = mapId;
            _coins = coins;
            _callback = callback;
            CoinsText.text = coins.ToString();
            // Both texts come from the one stored amount, so 150 coins shows "150" and "300".
            DoubleCoinsText.text = (coins * 2).ToString();
        }

        private void OnDisable()
        {
            AdsSystem.AdFinishedEvent -= AdFinished;
        }

        public void OnClaimButtonClicked()
        {
            UIDialogManager.instance.CloseIncomeDoubleDialog();
            // The dialog closes before the callback runs, so the callback may open another dialog.
            _callback(_coins);
        }

        public void OnWatchAdButtonClicked()
        {
            // Removing before adding keeps a single subscription when the button is tapped again,
            // so one finished ad pays out once.
            AdsSystem.AdFinishedEvent -= AdFinished;
            AdsSystem.AdFinishedEvent += AdFinished;
            FindObjectOfType<AdsSystem>().ShowRewardedAdByPlacement(AdsSystem.AdPlacement.IncomeDouble);
        }

        private void AdFinished()
        {
            AdsSystem.AdFinishedEvent -= AdFinished;
            UIDialogManager.instance.CloseIncomeDoubleDialog();
            _callback(_coins * 2);
        }
    }
}
