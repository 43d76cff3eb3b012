/*
 * Runs the shop panel. On enable it writes the coin and ticket amounts into the tier labels,
 * subscribes to Purchaser's static purchase events when a Purchaser exists in the scene, and calls
 * Initialize to set the multiplier buttons, the ticket-convert button and the bundle offer from
 * PlayerProgression. The ticket, coin and multiplier buy buttons go through the purchaser when one
 * was found; otherwise they call the same handlers the events would, granting the reward locally.
 * Multiplier purchases go to the player API, whose callbacks re-run Initialize. Bundle offers are
 * chosen in priority order and built by instantiating a prefab into BundleContainer, which
 * OnDisable empties.
 */
namespace RaceCentral.UI
{
    using Bellaria;
    using Bellaria.Azure;
    using Bellaria.IAP;
    using RaceCentral.Azure.Models;
        using RaceCentral.System;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class ShopTab : BaseTab
    {
        public Button               TicketConvertTierOneButton;
        public Button               TicketConvertTierTwoButton;
        public GameObject           BoosterContainer;
        public GameObject           CurrencyContainer;
        public GameObject           BundleContainer;
        public GameObject           RestorePurchasesContainer;
        /// <summary>
        /// Prefabs are looked up by BundleType in SetActiveBundle. Every bundle type that can be
        /// offered needs an entry, because a failed Find returns null and then .gameObject throws.
        /// </summary>
        public List<ShopBundleItem> BundleItems;
        public Button               RewardMultiplierBuyButton;
        public Button               AdMultiplierBoughtButton;
        public Button               BundleBuyButton;
        public Button               RestorePurchasesButton;

        public IAPStoreFormatter StoreFormatter;
        public Text TimeLeftText;

        /// <summary>
        /// Set in SubscribeToEvents on every enable. Null means no Purchaser is in the scene, which
        /// switches the buy buttons to their local fallbacks.
        /// </summary>
        private Purchaser purchaser;

        /// <summary>
        /// TIER_1_CONVERT_PRICE is the ticket count the tier-one convert button needs to be
        /// interactable. TIER_2_CONVERT_PRICE is also the amount shown and granted for ticket tier
        /// 1.
        /// </summary>
        private const int TIER_1_CONVERT_PRICE = 2;
        private const int TIER_2_CONVERT_PRICE = 30;

        public Text CoinTier1Amount;
        public Text CoinTier2Amount;
        public Text CoinTier3Amount;
        public Text CoinTier4Amount;
        public Text TicketTier1Amount;
        public Text TicketTier2Amount;
        public Text TicketTier3Amount;
        public Text TicketTier4Amount;

        /// <summary>
        /// This grey tint marks buttons that are disabled or waiting for a server reply.
        /// enabledColor restores untinted white.
        /// </summary>
        private Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
        private Color enabledColor = new Color(1f, 1f, 1f);

        private void OnEnable()
        {
            // "n0" formats with group separators and no decimals for the current culture; for
            // example, 1200000 shows as "+ 1,200,000" in an en-US culture. The local fallbacks in
            // btnBuyCoinsClick and btnBuyTicketsClick use the same numbers.
            CoinTier1Amount.text = "+ " + (30000).ToString("n0");
            CoinTier2Amount.text = "+ " + (99000).ToString("n0");
            CoinTier3Amount.text = "+ " + (350000).ToString("n0");
            CoinTier4Amount.text = "+ " + (1200000).ToString("n0");

            TicketTier1Amount.text = "+ " + TIER_2_CONVERT_PRICE.ToString("n0");
            TicketTier2Amount.text = "+ " + (99).ToString("n0");
            TicketTier3Amount.text = "+ " + (360).ToString("n0");
            TicketTier4Amount.text = "+ " + (950).ToString("n0");

            // Purchaser is looked up again on every enable, so one added later is picked up the
            // next time the tab opens.
            SubscribeToEvents();
            Initialize();
        }

        private void OnDisable()
        {
            // These removals run even when no Purchaser was found. Removing a handler that was
            // never added has no effect on a C# event.
            Purchaser.OnCoinsBought -= AddCoins;
            Purchaser.OnTicketsBought -= AddTickets;
            Purchaser.OnAdMultiplierBought -= BuyDurableAdMultiplier;
            Purchaser.OnRewardMultiplierBought -= BuyTimedRewardMultiplier;
            Purchaser.OnBundleBought -= BuyBundleItem;
            // Destroys any instantiated bundle item so the next OnEnable rebuilds it from current
            // progress.
            EmptyBundleContainer();
        }

        private void SubscribeToEvents()
        {
            // The events are static, but they are only hooked when an instance is found. With no
            // instance, the buy buttons call the same handlers directly.
            purchaser = FindObjectOfType<Purchaser>();
            if ((purchaser != null))
            {
                Purchaser.OnBundleBought += BuyBundleItem;
                Purchaser.OnCoinsBought += AddCoins;
                Purchaser.OnTicketsBought += AddTickets;
                Purchaser.OnAdMultiplierBought += BuyDurableAdMultiplier;
                Purchaser.OnRewardMultiplierBought += BuyTimedRewardMultiplier;
            }
        }

        /// <summary>
        /// Sets every stateful control from PlayerProgression. It runs on enable, after each
        /// multiplier reply and after a bundle purchase, so repeated calls must give the same
        /// result.
        /// </summary>
        private void Initialize()
        {
            // check if ad multiplier is already bought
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

            // check if reward multiplier is already bought
            if (PlayerProgression.MultiplierData.RewardMultiplierTimeLeft != null)
            {
                // A null time left and a non-positive one both end in the buyable state. Only a
                // positive value locks the button and shows the countdown.
                if (PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.Value.TotalSeconds > 0)
                {
                    RewardMultiplierBuyButton.interactable = false;
                    StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(false);
                    // Subtracts the seconds since app start from the stored time left before
                    // formatting it with GetTimeHHMM. Example: 3600 s stored and 600 s since
                    // startup gives 3000 s, which is 50 minutes.
                    var timeLeft = PlayerProgression.MultiplierData.RewardMultiplierTimeLeft.Value - TimeSpan.FromSeconds(Time.realtimeSinceStartup);
                    var formattedTime = Utilities.GetTimeHHMM(timeLeft);
                    TimeLeftText.transform.parent.gameObject.SetActive(true);
                    TimeLeftText.text = formattedTime;
                }
                else
                {
                    RewardMultiplierBuyButton.interactable = true;
                    StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(true);
                    TimeLeftText.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                RewardMultiplierBuyButton.interactable = true;
                StoreFormatter.RewardMultiplierPrice.gameObject.SetActive(true);
                TimeLeftText.transform.parent.gameObject.SetActive(false);
            }

            // Tier-one conversion needs at least 2 tickets. With 0 or 1 ticket, the button is
            // disabled and greyed.
            if (PlayerProgression.Tickets < TIER_1_CONVERT_PRICE)
            {
                TicketConvertTierOneButton.interactable = false;
                TicketConvertTierOneButton.image.color = disabledColor;
            }
            else
            {
                TicketConvertTierOneButton.interactable = true;
                TicketConvertTierOneButton.image.color = enabledColor;
            }

            SetBundleContainer();
            // The restore-purchases container is hidden on every Initialize, including after
            // purchases.
            RestorePurchasesContainer.SetActive(false);
        }

        /// <summary>
        /// tier is expected to be 1 to 4. In the local fallback, any other value leaves amount at
        /// 0, so AddTickets adds nothing.
        /// </summary>
        public void btnBuyTicketsClick(int tier)
        {
            if (purchaser != null)
            {
                purchaser.BuyConsumableTicket(tier);
            }
            else
            {
                var amount = 0;
                switch (tier)
                {
                    case 1:
                        amount = TIER_2_CONVERT_PRICE;
                        break;
                    case 2:
                        amount = (99);
                        break;
                    case 3:
                        amount = (360);
                        break;
                    case 4:
                        amount = (950);
                        break;

                }
                AddTickets(amount);
            }
        }

        /// <summary>
        /// Offers the first bundle whose active flag is set, checked in the order Beginner,
        /// Amateur, Pro, Legend. If none is active, the container is emptied.
        /// </summary>
        public void SetBundleContainer()
        {
            if (PlayerProgression.ShopBeginnerBundleActive)
            {
                SetActiveBundle(Enums.ShopBundles.Beginner);
            }
            else if (PlayerProgression.ShopAmateurBundleActive)
            {
                SetActiveBundle(Enums.ShopBundles.Amateur);
            }
            else if (PlayerProgression.ShopProBundleActive)
            {
                SetActiveBundle(Enums.ShopBundles.Pro);
            }
            else if (PlayerProgression.ShopLegendBundleActive)
            {
                SetActiveBundle(Enums.ShopBundles.Legend);
            }
            else
            {
                EmptyBundleContainer();
            }
        }

        /// <summary>
        /// Beginner is gated by player level and the other bundles by league rank. In both cases,
        /// the bundle's car must not already be owned.
        /// </summary>
        private void SetActiveBundle(Enums.ShopBundles paramBundle)
        {
            bool showBundle = false;

            // if player level (or league) is greater than or equal to the bundle level, check if player already owns the car from decreasing priority in shopbundle list
            if (paramBundle == Enums.ShopBundles.Beginner)
            {
                if (PlayerProgression.CurrentUserLevel >= PlayerProgression.GetBundleLevel(paramBundle) &&
                    !PlayerProgression.PurchasedCars.Any(x => x.Code == PlayerProgression.GetBundleCar(paramBundle)))
                {
                    showBundle = true;
                }
            }
            else
            {
                if (PlayerProgression.GetCurrentLeagueRank >= PlayerProgression.GetBundleLevel(paramBundle) &&
                    !PlayerProgression.PurchasedCars.Any(x => x.Code == PlayerProgression.GetBundleCar(paramBundle)))
                {
                    showBundle = true;
                }
            }

            if (showBundle)
            {
                // The offer lasts 48 hours from BundleStartDateTime. Example: a start 10 h ago
                // gives 38 h left, so the item is shown. A start 50 h ago gives -2 h, and a start
                // in the future gives more than 48 h; both take the else branch.
                var timePassed = DateTime.UtcNow.Subtract(PlayerProgression.BundleStartDateTime);
                var timeLeft = new TimeSpan(48, 0, 0).Subtract(timePassed);
                if (timeLeft.TotalHours < 48 && timeLeft.TotalSeconds > 0)
                {
                    CreateBundleItem(BundleItems.Find(x => x.BundleType == paramBundle).gameObject, timeLeft);
                    BundleBuyButton.interactable = true;
                    StoreFormatter.SetBundlePrice((int)paramBundle);
                }
                else
                {
                    // Stores this bundle's key as TRUE, disables buying, then re-runs the
                    // selection from the top with that key in place.
                    PlayerPrefs.SetString(PlayerProgression.GetBundleKey(paramBundle), "TRUE");

                    BundleBuyButton.interactable = false;
                    SetBundleContainer();
                }
                BundleContainer.SetActive(true);
            }
            else if (paramBundle == Enums.ShopBundles.Beginner && 
                     !PlayerProgression.PurchasedCars.Any(x => x.Code == PlayerProgression.GetBundleCar(paramBundle)))
            {
                // Reached for Beginner when the level gate fails but the car is not owned. The
                // beginner bundle is still shown, with zero time left, and can be bought.
                CreateBundleItem(BundleItems.Find(x => x.BundleType == paramBundle).gameObject, new TimeSpan(0, 0, 0));
                BundleBuyButton.interactable = true;
                StoreFormatter.SetBundlePrice((int)paramBundle);
                BundleContainer.SetActive(true);
            }
            else
            {
                EmptyBundleContainer();
            }
        }

        /// <summary>
        /// Refreshes the countdown on the existing bundle item using the same 48-hour calculation
        /// as SetActiveBundle. It does nothing if the container is hidden or holds no item.
        /// </summary>
        public void UpdateBundleItem()
        {
            if(BundleContainer.activeSelf)
            {
                var timePassed = DateTime.UtcNow.Subtract(PlayerProgression.BundleStartDateTime);
                var timeLeft = new TimeSpan(48, 0, 0).Subtract(timePassed);

                if (BundleContainer.GetComponentInChildren<ShopBundleItem>() != null)
                {
                    BundleContainer.GetComponentInChildren<ShopBundleItem>().UpdateTimeLeft(timeLeft);
                }
            }
        }

        private void EmptyBundleContainer()
        {
            BundleBuyButton.interactable = false;

            // Unity's Destroy takes effect at the end of the frame. The destroyed items therefore
            // still exist for the rest of this frame, even though the container is hidden right
            // after.
            if (BundleContainer.GetComponentsInChildren<ShopBundleItem>().Length > 0)
            {
                ShopBundleItem[] bundleItems = BundleContainer.GetComponentsInChildren<ShopBundleItem>();
                for (int i = 0; i < bundleItems.Length; i++)
                {
                    Destroy(bundleItems[i].gameObject);
                }
            }
            BundleContainer.SetActive(false);
        }

        /// <summary>
        /// In the local fallback, tiers 1 to 4 map to 30,000, 99,000, 350,000 and 1,200,000 coins.
        /// Any other value adds 0.
        /// </summary>
        public void btnBuyCoinsClick(int tier)
        {
            if (purchaser != null)
            {
                purchaser.BuyConsumableMoney(tier);
            }
            else
            {
                var amount = 0;
                switch (tier)
                {
                    case 1:
                        amount = 30000;
                        break;
                    case 2:
                        amount = 99000;
                        break;
                    case 3:
                        amount = 350000;
                        break;
                    case 4:
                        amount = 1200000;
                        break;

                }
                AddCoins(amount);
           }
        }

        public void btnBuyAdMultiplierClick()
        {
            if (purchaser != null)
            {
                purchaser.BuyDurableAdMultiplier();
            }
            else
            {
                BuyDurableAdMultiplier();
            }
        }

        public void btnBuyRewardMultiplierClick()
        {
            if (purchaser != null)
            {
                purchaser.BuyTimedRewardMultiplier();
            }
            else
            {
                BuyTimedRewardMultiplier();
            }
        }

        /// <summary>
        /// Only acts when a Purchaser exists and reports itself initialized. Otherwise the click
        /// does nothing.
        /// </summary>
        public void btnOnRestorePurchasesClick()
        {
            if (purchaser != null)
            {
                if (purchaser.IsInitialized())
                {
                    purchaser.RestorePurchases();
                }
            }
        }

        /// <summary>
        /// Buys the bundle that GetCurrentBundle reports, passing 1 for Beginner through 4 for
        /// Legend. Unlike the other buy buttons, it has no local fallback.
        /// </summary>
        public void btnOnBeginnerBundlePurchaseClick()
        {
            // to disable garageDone tutorial
            if (TutorialManager.instance != null)
            {
                // Set before any purchaser check, so it happens even when the purchase cannot
                // start.
                TutorialManager.GarageDone = 1;
            }

            if (purchaser != null)
            {
                if (purchaser.IsInitialized())
                {
                    switch (PlayerProgression.GetCurrentBundle)
                    {
                        case Enums.ShopBundles.Beginner:
                            purchaser.BuyConsumableBundle(1);
                            break;
                        case Enums.ShopBundles.Amateur:
                            purchaser.BuyConsumableBundle(2);
                            break;
                        case Enums.ShopBundles.Pro:
                            purchaser.BuyConsumableBundle(3);
                            break;
                        case Enums.ShopBundles.Legend:
                            purchaser.BuyConsumableBundle(4);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Coins go in the first StatsTransaction slot and tickets in the second. Both are tagged
        /// as an in-app purchase.
        /// </summary>
        private void AddCoins(int amount)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(amount, 0, 0, 0), StatsChangeType.BoughtIap, Item.Default);
        }

        private void AddTickets(int amount)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(0, amount, 0, 0), StatsChangeType.BoughtIap, Item.Default);
        }

        private void BuyDurableAdMultiplier()
        {
            // The button is locked and greyed while the server request runs.
            // SetAdMultiplierCallback unlocks it, and Initialize then locks it again if
            // PlayerProgression.AdMultiplier is set.
            AdMultiplierBoughtButton.interactable = false;
            AdMultiplierBoughtButton.image.color = disabledColor;
            RaceCentralClient.PlayerApi.UpdateAdMultiplier(PlayerProgression.MultiplierData.AdMultiplier + 1, SetAdMultiplierCallback);
        }

        private void BuyTimedRewardMultiplier()
        {
            RewardMultiplierBuyButton.interactable = false;
            RewardMultiplierBuyButton.image.color = disabledColor;
            // Requests the reward multiplier one above its current value, with 72 as the second
            // argument.
            RaceCentralClient.PlayerApi.UpdateRewardMultiplier(PlayerProgression.MultiplierData.RewardMultiplier + 1, 72, SetRewardMultiplierCallback);
        }

        /// <summary>
        /// Grants the bundle in this order: adds the car if it is not owned, adds the coins and
        /// tickets, stores the bundle key as TRUE, makes the car the last used one, saves, shows
        /// the reward screen with money, ticket and car cards, and finally refreshes the tab.
        /// </summary>
        private void BuyBundleItem(int coinsAmount, int ticketsAmount)
        {
            BundleBuyButton.interactable = false;

            var carCode = PlayerProgression.GetBundleCar(PlayerProgression.GetCurrentBundle);
            if (!PlayerProgression.PurchasedCars.Any(x => x.Code == PlayerProgression.GetBundleCar(PlayerProgression.GetCurrentBundle)))
            {
                PlayerProgression.AddPurchasedCar(carCode);
            }
            PlayerProgression.UpdateStats(new StatsTransaction(coinsAmount, ticketsAmount, 0, 0), StatsChangeType.BoughtIap, Item.Default);

            PlayerPrefs.SetString(PlayerProgression.GetBundleKey(PlayerProgression.GetCurrentBundle), "TRUE");

            var clientData = new ClientRewardData();

            var list = new List<ClientCardData>();

            clientData.Coins = coinsAmount;
            clientData.Tickets = ticketsAmount;

            list.Add(new ClientCardData { Type = LevelRewardType.Money, Amount = coinsAmount});
            list.Add(new ClientCardData { Type = LevelRewardType.Tickets, Amount = ticketsAmount});
            list.Add(new ClientCardData { Type = LevelRewardType.Car, Amount = 1, RewardCarCode = carCode});

            clientData.Cards = list;

            PlayerProgression.LastUsedCar = carCode;

            // Saved after every progression change above, so the saved data includes the car, the
            // stats and the last used car.
            DataUtils.SavePlayerData();

            UIDialogManager.instance.ToggleQuestRewards(Enums.RewardScreenTypes.IAP, clientData, null);

            // Re-runs the bundle selection with this bundle's key now stored.
            Initialize();
        }

        /// <summary>
        /// Runs whether or not the request succeeded. On success, the new multiplier data goes to
        /// RaceCentralClient.UpdateMultiplierEventHandler. In both cases, the button is restored
        /// and Initialize recalculates its state.
        /// </summary>
        private void SetAdMultiplierCallback(Result<MultiplierData> result)
        {
            if (result.Success)
            {
                RaceCentralClient.UpdateMultiplierEventHandler(result.Data);
            }

            // turn the button back on
            AdMultiplierBoughtButton.interactable = true;
            AdMultiplierBoughtButton.image.color = enabledColor;
            Initialize();
        }

        private void SetRewardMultiplierCallback(Result<MultiplierData> result)
        {
            if (result.Success)
            {
				RaceCentralClient.UpdateMultiplierEventHandler(result.Data);
            }

            // turn the button back on
            RewardMultiplierBuyButton.interactable = true;
            RewardMultiplierBuyButton.image.color = enabledColor;
            Initialize();
        }

        /// <summary>
        /// Old items are cleared first so that only the new item remains once the frame ends.
        /// SetParent keeps world position by default, which can change local scale, so scale is
        /// reset to one and the anchored position to zero. The time left is set before
        /// SetBundleInfo.
        /// </summary>
        private void CreateBundleItem(GameObject bundlePrefab, TimeSpan timeLeft)
        {
            EmptyBundleContainer();

            var newBundleItem = Instantiate(bundlePrefab);

            newBundleItem.transform.SetParent(BundleContainer.transform);
            newBundleItem.transform.localScale = Vector3.one;
            newBundleItem.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newBundleItem.GetComponent<ShopBundleItem>().UpdateTimeLeft(timeLeft);
            newBundleItem.GetComponent<ShopBundleItem>().SetBundleInfo();
        }
    }
}
