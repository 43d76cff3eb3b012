/*
 * Runs the shop panel. On enable it finds the scene's Purchaser, subscribes to its static purchase
 * events, fills the tier amount labels and sets button states from PlayerProgression through
 * Initialize. Buy buttons forward to the Purchaser only when one was found. Its events come back
 * into AddCoins and AddTickets, which record a BoughtIap stats change, or into the multiplier
 * handlers. Those handlers lock their button, send the new multiplier to the player API, and in
 * the callback unlock it and rerun Initialize so the panel matches the returned data.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria.IAP;
using Bellaria;
using RaceCentral.Azure.Models;
using System;

namespace RaceCentral.UI
{
    public class ShopDialog : BaseDialog
    {
        /// <summary>
        /// Initialize makes the tier-one convert button interactable only when the player holds at
        /// least this many tickets.
        /// </summary>
        private const int TIER_1_CONVERT_PRICE = 2;
        /// <summary>
        /// Used in OnEnable as the ticket amount label of the first ticket tier.
        /// </summary>
        private const int TIER_2_CONVERT_PRICE = 30;

        public Button TicketConvertTierOneButton;
        public Button TicketConvertTierTwoButton;

        public GameObject AdMultiplierContainer;
        public GameObject RewardMultiplierContainer;

        public GameObject SpecialOfferBadge;
        public GameObject ScrollContainer;

        public Button RewardMultiplierBuyButton;
        public Button AdMultiplierBoughtButton;

        public Button RestorePurchasesButton;

        public IAPStoreFormatter StoreFormatter;
        public Text TimeLeftText;
        /// <summary>
        /// Looked up again on every enable and null when no Purchaser exists in the scene. Every
        /// buy handler checks it before use.
        /// </summary>
        Purchaser purchaser;

        public Text CoinTier1Amount;
        public Text CoinTier2Amount;
        public Text CoinTier3Amount;
        public Text CoinTier4Amount;


        public Text TicketTier1Amount;
        public Text TicketTier2Amount;
        public Text TicketTier3Amount;
        public Text TicketTier4Amount;


        // Use this for initialization
        void OnEnable()
        {
            purchaser = FindObjectOfType<Purchaser>();
            // The events are static on Purchaser, so handlers are attached only when an instance
            // is present to raise them.
            if (purchaser != null)
            {
                Purchaser.OnCoinsBought += AddCoins;
                Purchaser.OnTicketsBought += AddTickets;
                Purchaser.OnAdMultiplierBought += BuyDurableAdMultiplier;
                Purchaser.OnRewardMultiplierBought += BuyTimedRewardMultiplier;
            }
            
            // The amounts are fixed display values and are not read from the Purchaser.
            CoinTier1Amount.text = "+ " + 30000;     
            CoinTier2Amount.text = "+ " + 99000;
            CoinTier3Amount.text = "+ " + 350000;
            CoinTier4Amount.text = "+ " + 1200000;

            TicketTier1Amount.text = "+ " + TIER_2_CONVERT_PRICE;     
            TicketTier2Amount.text = "+ " + 99;
            TicketTier3Amount.text = "+ " + 360;
            TicketTier4Amount.text = "+ " + 950;

            // Runs after the labels are filled so button and timer state reflect PlayerProgression
            // at the moment the panel opens.
            Initialize();
        }

        void OnDisable()
        {
            // Removing a handler that was never added has no effect on a C# event, so this is
            // harmless when no Purchaser was found.
            Purchaser.OnCoinsBought -= AddCoins;
            Purchaser.OnTicketsBought -= AddTickets;
            Purchaser.OnAdMultiplierBought -= BuyDurableAdMultiplier;
            Purchaser.OnRewardMultiplierBought -= BuyTimedRewardMultiplier;
        }

        private void Initialize()
        {

            // The ad multiplier is a one-time purchase. Once owned, its button stays locked and
            // its price is hidden.
            if (PlayerProgression.AdMultiplier)
            {
                AdMultiplierBoughtButton.interactable = false;
                StoreFormatter.AdMultiplierPrice.gameObject.SetActive(false);
            }
            else
            {
                AdMultiplierBoughtButton.interactable = true;
                StoreFormatter.AdMultiplierPrice.gameObject.SetActive(true);
            }

            // Time based multiplier
            if (PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.HasValue)
            {
                // A zero or negative remaining time is handled like no value at all, and the
                // multiplier can be bought again.
                if (PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.Value.TotalSeconds > 0)
                {
                    RewardMultiplierBuyButton.interactable = false;
                    StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(false);

                    // Seconds since app start are subtracted from the stored remaining time. For
                    // example, 2 hours stored and 1800 s elapsed gives 1 h 30 min. The text is set
                    // only when Initialize runs and does not count down on its own.
                    var fixedRemaining = PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.Value - TimeSpan.FromSeconds(Time.realtimeSinceStartup);

                    var timeLeftString = Utilities.GetTimeHHMM(fixedRemaining);
                    TimeLeftText.gameObject.SetActive(true);

                    TimeLeftText.text = timeLeftString;
                }
                else
                {
                    RewardMultiplierBuyButton.interactable = true;
                    StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(true);
                    TimeLeftText.gameObject.SetActive(false);
                }
            }
            else
            {
                RewardMultiplierBuyButton.interactable = true;
                StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(true);
                TimeLeftText.gameObject.SetActive(false);
            }

            // Needs to have enough tickets to show exchange button
            if(PlayerProgression.Tickets < TIER_1_CONVERT_PRICE)
            {
                // With 1 ticket against a price of 2, this button is locked and tinted with
                // disabledColor.
                TicketConvertTierOneButton.interactable = false;
                TicketConvertTierOneButton.image.color = disabledColor;
            }
            else
            {
                TicketConvertTierOneButton.interactable = true; 
                TicketConvertTierOneButton.image.color = enabledColor;
            }

            // Hidden on every Initialize call, including the ones made from the multiplier
            // callbacks.
            RestorePurchasesButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The tier number goes to the Purchaser unchanged, with no range check here.
        /// </summary>
        public void btnBuyTicketsClick(int tier)
        {
            if (purchaser != null)
            {
                purchaser.BuyConsumableTicket(tier);
            }
        }

        public void btnBuyCoinsClick(int tier)
        {
            if (purchaser != null)
            {
                purchaser.BuyConsumableMoney(tier);
            }
        }

        
        public void btnBuyAdMultiplierClick()
        {
            if (purchaser != null)
            {
                purchaser.BuyDurableAdMultiplier();
            }
        }

        public void btnBuyRewardMultiplierClick()
        {
            if (purchaser != null)
            {
                purchaser.BuyTimedRewardMultiplier();
            }
        }

        public void btnOnRestorePurchasesClick()
        {
            // Restore also requires the Purchaser to report that it is initialized.
            if (purchaser != null && purchaser.IsInitialized())
            {
                purchaser.RestorePurchases();
            }
        }

        /// <summary>
        /// Add coins after succesful IAP
        /// </summary>
        /// <param name="amount"></param>
        private void AddCoins(int amount)
        {
            // The coin amount goes in the first slot, the same slot TicketConvertDialog uses for
            // coins.
            PlayerProgression.UpdateStats(new StatsTransaction(amount, 0, 0, 0), StatsChangeType.BoughtIap, Item.Default);
        }

        /// <summary>
        /// Add tickets after succesful IAP
        /// </summary>
        /// <param name="amount"></param>
        private void AddTickets(int amount)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(0, amount, 0, 0), StatsChangeType.BoughtIap, Item.Default);
        }

        private void BuyDurableAdMultiplier()
        {
            // Locked so it cannot be pressed again before SetAdMultiplierCallback runs.
            AdMultiplierBoughtButton.interactable = false;
            AdMultiplierBoughtButton.image.color = disabledColor;

            // Requests the current multiplier plus 1.0, so 1.0 becomes 2.0.
            RaceCentralClient.PlayerApi.UpdateAdMultiplier(PlayerProgression.MultiplierData.AdMultiplier + 1.0f, SetAdMultiplierCallback);
        }

        private void BuyTimedRewardMultiplier()
        {
            RewardMultiplierBuyButton.interactable = false;
            RewardMultiplierBuyButton.image.color = disabledColor;

            // Sends the current reward multiplier plus 1.0, together with the constant 72.
            RaceCentralClient.PlayerApi.UpdateRewardMultiplier(PlayerProgression.MultiplierData.RewardMultiplier + 1.0f, 72, SetRewardMultiplierCallback);
        }

        /// <summary>
        /// Unlocks the button whether or not the call succeeded, so a failure leaves it ready for a
        /// retry. Initialize then locks it again if PlayerProgression now shows the ad multiplier
        /// as owned.
        /// </summary>
        private void SetAdMultiplierCallback(Bellaria.Azure.Result<MultiplierData> result)
        {
            if (result.Success)
            {
                RaceCentralClient.UpdateMultiplierEventHandler(result.Data);
            }

            AdMultiplierBoughtButton.interactable = true;
            AdMultiplierBoughtButton.image.color = enabledColor;

            Initialize();
        }

        /// <summary>
        /// Mirrors SetAdMultiplierCallback. The following Initialize call locks the button again
        /// while a positive time remains.
        /// </summary>
        private void SetRewardMultiplierCallback(Bellaria.Azure.Result<MultiplierData> result)
        {
            if(result.Success)
            {
                RaceCentralClient.UpdateMultiplierEventHandler(result.Data);
            }

            RewardMultiplierBuyButton.interactable = true;
            RewardMultiplierBuyButton.image.color = enabledColor;

            Initialize();
        }
    }
}
