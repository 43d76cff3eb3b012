/*
 * Shows store prices in UI Text labels. Start finds the scene's Purchaser and calls its menu-price
 * method. SetPrices takes a product-ID-to-price dictionary and keeps it; when the purchaser
 * reports it is initialized, it copies each matching price into its label. It then calls
 * SetBundlePrice with the player's current bundle, which reads the kept dictionary to show one
 * bundle price. SetPrices uses the purchaser field, so it must not run before Start has set it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bellaria.IAP
{
    public class IAPStoreFormatter : MonoBehaviour
    {

        /// <summary>
        /// Last dictionary passed to SetPrices, kept even when the purchaser is not initialized;
        /// null until the first call, which SetBundlePrice treats as nothing to show.
        /// </summary>
        Dictionary<string, string> pricebook;
        public Text Tier1TicketPrice;
        public Text Tier2TicketPrice;
        public Text Tier3TicketPrice;
        public Text Tier4TicketPrice;

        public Text Tier1CoinPrice;
        public Text Tier2CoinPrice;
        public Text Tier3CoinPrice;
        public Text Tier4CoinPrice;

        public Text Tier1BundlePrice;

        public Text AdMultiplierPrice;
        public Text RewardMultiplierPrice;

        Purchaser purchaser;

        void Start()
        {
            purchaser = FindObjectOfType<Purchaser>();

            purchaser.GetFormatedsPricesInMenu();
        }
        internal void SetPrices(Dictionary<string, string> prices)
        {
            pricebook = prices;
            // When the purchaser is not initialized no label changes, though pricebook has already
            // been replaced above.
            if (purchaser.IsInitialized())
            {
                // Each key is compared against the known product IDs; unknown keys are ignored,
                // and a label whose ID is absent keeps its old text.
                foreach (KeyValuePair<string, string> cost in prices)
                {
                    if (cost.Key == Purchaser.kProductIDConsumableMoney1)
                        Tier1CoinPrice.text = cost.Value;
                    if (cost.Key == Purchaser.kProductIDConsumableMoney2)
                        Tier2CoinPrice.text = cost.Value;
                    if (cost.Key == Purchaser.kProductIDConsumableMoney3)
                        Tier3CoinPrice.text = cost.Value;
                    if (cost.Key == Purchaser.kProductIDConsumableMoney4)
                        Tier4CoinPrice.text = cost.Value;

                    else if (cost.Key == Purchaser.kProductIDConsumableTicket1)
                        Tier1TicketPrice.text = cost.Value;
                    else if (cost.Key == Purchaser.kProductIDConsumableTicket2)
                        Tier2TicketPrice.text = cost.Value;
                    else if (cost.Key == Purchaser.kProductIDConsumableTicket3)
                        Tier3TicketPrice.text = cost.Value;
                    else if (cost.Key == Purchaser.kProductIDConsumableTicket4)
                        Tier4TicketPrice.text = cost.Value;

                    else if (cost.Key == Purchaser.kProductIDDurableAdMultiplier)
                        AdMultiplierPrice.text = cost.Value;

                    else if (cost.Key == Purchaser.kProductIDTimedRewardMultiplier)
                        RewardMultiplierPrice.text = cost.Value;
                }
                // The bundle price comes from the stored dictionary rather than from this loop,
                // picked by the player's current bundle tier.
                SetBundlePrice((int)PlayerProgression.GetCurrentBundle);
            }
           
         
        }


        /// <summary>
        /// Tiers 0 to 3 pick bundle IDs 1 to 4, so tier 2 reads kProductIdConsumableBundle3; every
        /// tier writes into the one Tier1BundlePrice label. Any other tier, a null pricebook or a
        /// missing key leaves the label unchanged.
        /// </summary>
        public void SetBundlePrice(int tier)
        {
            string p    =  string.Empty;
            switch (tier)
            {
                case 0:
                    if (pricebook != null && pricebook.TryGetValue(Purchaser.kProductIdConsumableBundle1, out p))
                        Tier1BundlePrice.text   = p;
                    break;
                    
                case 1:
                    if (pricebook != null && pricebook.TryGetValue(Purchaser.kProductIdConsumableBundle2, out p))
                        Tier1BundlePrice.text   = p;
                    break;
                    
                case 2:
                    if (pricebook != null && pricebook.TryGetValue(Purchaser.kProductIdConsumableBundle3, out p))
                        Tier1BundlePrice.text   = p;
                    break;
                    
                case 3:
                    if (pricebook != null && pricebook.TryGetValue(Purchaser.kProductIdConsumableBundle4, out p))
                        Tier1BundlePrice.text   = p;
                    break;
                
                default:
                    break;
            }
        }
    }
}
