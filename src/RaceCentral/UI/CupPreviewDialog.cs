/*
 * Shows a cup's class, entry fees and prizes, and joins it in one of two ways: the normal entry
 * uses the cup's class and fee for prize container 0, and the special entry uses SpecialPrize as
 * the class and the special fee for container 1. Initialize must run first, because the join
 * buttons read the stored cup and callback. Tickets are taken off locally only after the server
 * confirms the join.
 */
using System;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Shows the daily cup before joining: its class, entry fees and prizes. Joining pays the fee
    /// in tickets and sends the join through CupApi.Join to the callback the cup tab gave.
    /// </summary>
    public class CupPreviewDialog : BaseDialog
    {
        public Text CupNameText;
        public Text CarClassText;
        public Text EntryFeeText;
        public Text SpecialClassText;
        public Text SpecialEntryFeeText;
        public Text[] CoinPrizeTexts;

        private CupPreview _cup;
        private Action<Result<string>> _joinCallback;
        private int _fee;

        public void Initialize(CupPreview cup, Action<Result<string>> joinCallback)
        {
            _cup = cup;
            _joinCallback = joinCallback;

            CupNameText.text = cup.Name;
            CarClassText.text = cup.CarClass.HasValue ? cup.CarClass.Value.ToString() : string.Empty;
            EntryFeeText.text = cup.EntryFee.ToString();
            SpecialClassText.text = cup.SpecialPrize.ToString();
            SpecialEntryFeeText.text = cup.SpecialEntryFee.ToString();
            // Only the first prize container's coin prizes are shown; labels beyond the prize
            // count keep their old text.
            int[] prizes = cup.PrizeContainers[0].CoinPrizes;
            for (int i = 0; i < CoinPrizeTexts.Length && i < prizes.Length; i++)
                CoinPrizeTexts[i].text = prizes[i].ToString();
        }

        public void OnJoinButtonClicked()
        {
            Join(PlayerProgression.GetEnumPerformance(_cup.CarClass), _cup.EntryFee, 0);
        }

        public void OnSpecialJoinButtonClicked()
        {
            Join(PlayerProgression.GetEnumPerformance(_cup.SpecialPrize), _cup.SpecialEntryFee, 1);
        }

        /// <summary>
        /// prize is the index of the prize container the player races for.
        /// </summary>
        private void Join(Enums.CarPerformance carPerformance, int fee, int prize)
        {
            // When the player is short of tickets, the ticket conversion opens for the missing
            // amount and nothing is sent; for example, a fee of 50 with 30 tickets asks for 20.
            if (PlayerProgression.Tickets < fee)
            {
                UIDialogManager.instance.ToggleTicketConvert(false, fee - PlayerProgression.Tickets);
                return;
            }

            // Kept for the callback, which runs after the server answers.
            _fee = fee;
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Cup);
            RaceCentralClient.CupApi.Join(_cup.CupId, carPerformance, prize, JoinCallback);
        }

        private void JoinCallback(Result<string> response)
        {
            // A failed join or a free cup changes no stats; the cup tab's callback gets every
            // answer.
            if (response.Success && _fee > 0)
                PlayerProgression.UpdateStats(new StatsTransaction(0, -_fee), StatsChangeType.UsedCurrency, Item.CupStart);
            _joinCallback(response);
        }
    }
}
