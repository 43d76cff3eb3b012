using System;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using static RaceCentral.Enums;

namespace Bellaria.IAP
{
    /// <summary>
    /// Unity component that also acts as the IStoreListener, so the store's initialization and
    /// purchase callbacks land on this instance. The store controller and the events are static, so
    /// their state is shared by every Purchaser in the scene.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Generic product ids. These are the ids passed to BuyProductID and compared against
        /// definition.id in ProcessPurchase and TryToClaimPurchase, so renaming one means changing
        /// it in all three places.
        /// </summary>
        public static readonly string kProductIDConsumableMoney1            = "consumable_money_1";
        public static readonly string kProductIDConsumableMoney2            = "consumable_money_2";
        public static readonly string kProductIDConsumableMoney3            = "consumable_money_3";
        public static readonly string kProductIDConsumableMoney4            = "consumable_money_4";
 
        public static readonly string kProductIDConsumableTicket1           = "consumable_ticket_1";
        public static readonly string kProductIDConsumableTicket2           = "consumable_ticket_2";
        public static readonly string kProductIDConsumableTicket3           = "consumable_ticket_3";
        public static readonly string kProductIDConsumableTicket4           = "consumable_ticket_4";

        public static readonly string kProductIdConsumableBundle1           = "consumable_bundle_1";
        public static readonly string kProductIdConsumableBundle2           = "consumable_bundle_2";
        public static readonly string kProductIdConsumableBundle3           = "consumable_bundle_3";
        public static readonly string kProductIdConsumableBundle4           = "consumable_bundle_4";

        public static readonly string kProductIDDurableAdMultiplier         = "durable_ad_multiplier_1";
        public static readonly string kProductIDTimedRewardMultiplier       = "timed_reward_multiplier_1";

        /// <summary>
        /// Apple App Store product ids, paired one-to-one with the generic ids in
        /// InitializePurchasing. They differ from the Google Play ids only in their suffixes, so
        /// each pair has to be kept in line with what the store itself defines.
        /// </summary>
        public static readonly string kProductNameAppleConsumableMoney1     = "com.bellaria.bfs.purchasing.consumable_money_1_3";
        public static readonly string kProductNameAppleConsumableMoney2     = "com.bellaria.bfs.purchasing.consumable_money_2_3";
        public static readonly string kProductNameAppleConsumableMoney3     = "com.bellaria.bfs.purchasing.consumable_money_3_3";
        public static readonly string kProductNameAppleConsumableMoney4     = "com.bellaria.bfs.purchasing.consumable_money_4_3";

        public static readonly string kProductNameAppleConsumableTicket1    = "com.bellaria.bfs.purchasing.consumable_ticket_1_3";
        public static readonly string kProductNameAppleConsumableTicket2    = "com.bellaria.bfs.purchasing.consumable_ticket_2_3";
        public static readonly string kProductNameAppleConsumableTicket3    = "com.bellaria.bfs.purchasing.consumable_ticket_3_3";
        public static readonly string kProductNameAppleConsumableTicket4    = "com.bellaria.bfs.purchasing.consumable_ticket_4_3";

        public static readonly string kProductNameAppleConsumableBundle1    = "com.bellaria.bfs.purchasing.consumable_beginner_bundle_1";
        public static readonly string kProductNameAppleConsumableBundle2    = "com.bellaria.bfs.purchasing.consumable_bundle_2";
        public static readonly string kProductNameAppleConsumableBundle3    = "com.bellaria.bfs.purchasing.consumable_bundle_3";
        public static readonly string kProductNameAppleConsumableBundle4    = "com.bellaria.bfs.purchasing.consumable_bundle_4";

        public static readonly string kProductNameAppleDurableAdMultiplier  = "com.bellaria.bfs.purchasing.durable_ad_multiplier_1_3";
        public static readonly string kProductNameAppleTimedRewardMultiplier = "com.bellaria.bfs.purchasing.timed_reward_multiplier_1_3";

        /// <summary>
        /// Google Play product ids, registered under GooglePlay.Name alongside the Apple id for the
        /// same generic product.
        /// </summary>
        public static readonly string kProductNameGooglePlayConsumableMoney1     = "com.bellaria.bfs.purchasing.consumable_money_1";
        public static readonly string kProductNameGooglePlayConsumableMoney2     = "com.bellaria.bfs.purchasing.consumable_money_2";
        public static readonly string kProductNameGooglePlayConsumableMoney3     = "com.bellaria.bfs.purchasing.consumable_money_3";
        public static readonly string kProductNameGooglePlayConsumableMoney4     = "com.bellaria.bfs.purchasing.consumable_money_4";

        public static readonly string kProductNameGooglePlayConsumableTicket1    = "com.bellaria.bfs.purchasing.consumable_ticket_1";
        public static readonly string kProductNameGooglePlayConsumableTicket2    = "com.bellaria.bfs.purchasing.consumable_ticket_2";
        public static readonly string kProductNameGooglePlayConsumableTicket3    = "com.bellaria.bfs.purchasing.consumable_ticket_3";
        public static readonly string kProductNameGooglePlayConsumableTicket4    = "com.bellaria.bfs.purchasing.consumable_ticket_4";

        public static readonly string kProductNameGooglePlayConsumableBundle1    = "com.bellaria.bfs.purchasing.consumable_bundle_1";
        public static readonly string kProductNameGooglePlayConsumableBundle2    = "com.bellaria.bfs.purchasing.consumable_bundle_2";
        public static readonly string kProductNameGooglePlayConsumableBundle3    = "com.bellaria.bfs.purchasing.consumable_bundle_3";
        public static readonly string kProductNameGooglePlayConsumableBundle4    = "com.bellaria.bfs.purchasing.consumable_bundle_4";

        public static readonly string kProductNameGooglePlayDurableAdMultiplier  = "com.bellaria.bfs.purchasing.durable_ad_multiplier_1";
        public static readonly string kProductNameGooglePlayTimedRewardMultiplier = "com.bellaria.bfs.purchasing.timed_reward_multiplier_1";


        /// <summary>
        /// Cached result of the scene lookup done in Instance.
        /// </summary>
        private static Purchaser _instance;

        /// <summary>
        /// Set only in OnInitialized. IsInitialized treats a null value here as "store not ready",
        /// which sends BuyProductID into its retry path.
        /// </summary>
        private static IStoreController m_StoreController;
        /// <summary>
        /// Store-specific extension access; RestorePurchases reads the Apple extension from it.
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider;

        private static Action<bool> aas;



        /// <summary>
        /// Lazily finds the first Purchaser in the loaded scene and caches it. This returns null if
        /// no such component exists, and it searches again on each access until one is found.
        /// </summary>
        public static Purchaser Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Purchaser>();
                }
                
                return _instance;
            }
        }

        /// <summary>
        /// Holds the generic id of the most recently granted product. ProcessPurchase and
        /// TryToClaimPurchase write it before any reward is handed out.
        /// </summary>
        private string itemOnPurchaseProcess = string.Empty;

        #region DelegateDeclaration

        /// <summary>
        /// Each reward type has its own static event. When an event has at least one subscriber,
        /// the purchase code only raises it and does not grant anything itself, so a subscriber
        /// takes full responsibility for crediting the player.
        /// </summary>
        public delegate void CoinsBoughtEventHandler(int amount);
        public static event CoinsBoughtEventHandler OnCoinsBought;

        public delegate void TicketsBoughtEventHandler(int amount);
        public static event TicketsBoughtEventHandler OnTicketsBought;

        public delegate void AdMultiplierBoughtEventHandler();
        public static event AdMultiplierBoughtEventHandler OnAdMultiplierBought;

        public delegate void RewardMultiplierBoughtEventHandler();
        public static event RewardMultiplierBoughtEventHandler OnRewardMultiplierBought;

        /// <summary>
        /// Raised with the resolved amounts, e.g. (200000, 30) for bundle 3. It is only raised from
        /// ProcessPurchase; TryToClaimPurchase grants bundles through the coin and ticket paths
        /// instead.
        /// </summary>
        public delegate void BundleBoughtEventHandler(int coinsAmount, int ticketsAmount);
        public static event BundleBoughtEventHandler OnBundleBought;

        #endregion
        void Start()
        {
 

        }

        /// <summary>
        /// Builds the product catalog and starts asynchronous store initialization. A second call
        /// returns at once once the store is ready. Calls made while a previous initialization is
        /// still pending do start another one.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }
            // The standard module picks the store for the running platform. The IDs tables below
            // let one generic id resolve to the right store id on each platform.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()); 
            

            // Money tiers 1 to 4, all consumable so they can be bought repeatedly.
            builder.AddProduct(kProductIDConsumableMoney1, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableMoney1, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableMoney1, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableMoney2, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableMoney2, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableMoney2, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableMoney3, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableMoney3, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableMoney3, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableMoney4, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableMoney4, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableMoney4, GooglePlay.Name},
            });

            // Ticket tiers 1 to 4, consumable.
            builder.AddProduct(kProductIDConsumableTicket1, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableTicket1, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableTicket1, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableTicket2, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableTicket2, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableTicket2, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableTicket3, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableTicket3, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableTicket3, GooglePlay.Name},
            });
            builder.AddProduct(kProductIDConsumableTicket4, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableTicket4, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableTicket4, GooglePlay.Name},
            });


            // Bundle tiers 1 to 4, consumable. Bundle 1 uses a differently named Apple id than the
            // other three.
            builder.AddProduct(kProductIdConsumableBundle1, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableBundle1, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableBundle1, GooglePlay.Name},
            });
            builder.AddProduct(kProductIdConsumableBundle2, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableBundle2, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableBundle2, GooglePlay.Name},
            });
            builder.AddProduct(kProductIdConsumableBundle3, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableBundle3, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableBundle3, GooglePlay.Name},
            });
            builder.AddProduct(kProductIdConsumableBundle4, ProductType.Consumable, new IDs{
                {  kProductNameAppleConsumableBundle4, AppleAppStore.Name},
                {  kProductNameGooglePlayConsumableBundle4, GooglePlay.Name},
            });

            // The timed reward multiplier is registered as Consumable, so it can be bought again.
            builder.AddProduct(kProductIDTimedRewardMultiplier, ProductType.Consumable, new IDs{
                {  kProductNameAppleTimedRewardMultiplier, AppleAppStore.Name},
                {  kProductNameGooglePlayTimedRewardMultiplier, GooglePlay.Name},
            });

            // The ad multiplier is the only NonConsumable product here.
            builder.AddProduct(kProductIDDurableAdMultiplier, ProductType.NonConsumable, new IDs{
                {  kProductNameAppleDurableAdMultiplier, AppleAppStore.Name},
                {  kProductNameGooglePlayDurableAdMultiplier, GooglePlay.Name},
            });

            // Returns before the store answers. The result arrives via OnInitialized, or via
            // OnInitializeFailed, which also calls FinishProcessing(false) on the menu manager.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Both static references must be set. They are assigned together in OnInitialized, so in
        /// practice they are either both set or both null.
        /// </summary>
        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// Collects each registered product's localized price string, keyed by generic id, and
        /// hands the dictionary to the first IAPStoreFormatter in the scene. It does nothing before
        /// initialization, so callers must wait for OnInitialized for prices to appear.
        /// </summary>
        public void GetFormatedsPricesInMenu()
        {
            if (IsInitialized())
            {
                var prices = new
         System.Collections.Generic.List
         <string>();
                var pricesLatestRec = new System.Collections.Generic.Dictionary
                    <string, string>();
                foreach (var product in m_StoreController.products.all)
                {

                    // Keys come from definition.id, which the builder registered once each.
                    // Dictionary.Add would throw on a repeated key.
                    pricesLatestRec.Add(product.definition.id, product.metadata.localizedPriceString);
                    prices.Add(product.metadata.localizedPriceString.ToString());
                }
                FindObjectOfType<IAPStoreFormatter>().SetPrices(pricesLatestRec);
            }
        }

        /// <summary>
        /// Tiers 1 to 4 map to the money products. Any other tier leaves productId empty, and that
        /// empty id is still passed to BuyProductID.
        /// </summary>
        public void BuyConsumableMoney(int tier)
        {
            var productId = string.Empty;

            switch (tier)
            {
                case 1:
                    productId = kProductIDConsumableMoney1;
                    break;
                case 2:
                    productId = kProductIDConsumableMoney2;
                    break;
                case 3:
                    productId = kProductIDConsumableMoney3;
                    break;
                case 4:
                    productId = kProductIDConsumableMoney4;
                    break;

            }
            BuyProductID(productId);
        }

        /// <summary>
        /// Tiers 1 to 4 map to the ticket products. Other values fall through with an empty id,
        /// just as in BuyConsumableMoney.
        /// </summary>
        public void BuyConsumableTicket(int tier)
        {
            var productId = string.Empty;

            switch (tier)
            {
                case 1:
                    productId = kProductIDConsumableTicket1;
                    break;
                case 2:
                    productId = kProductIDConsumableTicket2;
                    break;
                case 3:
                    productId = kProductIDConsumableTicket3;
                    break;
                case 4:
                    productId = kProductIDConsumableTicket4;
                    break;

            }
            BuyProductID(productId);
        }

        /// <summary>
        /// Tiers 1 to 4 map to the bundles. The default branch sets the empty id explicitly, which
        /// gives the same result as the other two tier methods.
        /// </summary>
        public void BuyConsumableBundle(int tier)
        {
            var productId = string.Empty;

            switch (tier)
            {
                case 1:
                    productId = kProductIdConsumableBundle1;
                    break;
                case 2:
                    productId = kProductIdConsumableBundle2;
                    break;
                case 3:
                    productId = kProductIdConsumableBundle3;
                    break;
                case 4:
                    productId = kProductIdConsumableBundle4;
                    break;
                default:
                    productId = string.Empty;
                    break;
            }
            BuyProductID(productId);
        }

        /// <summary>
        /// Starts a purchase of the non-consumable ad multiplier; its reward is applied in
        /// ProcessPurchase.
        /// </summary>
        public void BuyDurableAdMultiplier()
        {
            var productId = kProductIDDurableAdMultiplier;
            BuyProductID(productId);
        }

        /// <summary>
        /// Starts a purchase of the consumable timed reward multiplier.
        /// </summary>
        public void BuyTimedRewardMultiplier()
        {
            var productId = kProductIDTimedRewardMultiplier;
            BuyProductID(productId);
        }

        public void BuyNonConsumable()
        {
        }

        public void BuySubscription()
        {
        }


        /// <summary>
        /// Shows the processing mask before anything else, so every exit path must clear it.
        /// OnPurchaseFailed and ProcessPurchase do this after a purchase has started; the else
        /// branch and the catch do it here.
        /// </summary>
        void BuyProductID(string productId)
        {
            MenuNavigationUIManager.instance.ToggleProcessingMask(true);
            try
            {
                if (IsInitialized())
                {

                    // WithID looks the product up by the generic id the builder registered, not by
                    // a store-specific id.
                    Product product = m_StoreController.products.WithID(productId);


                    if (product != null && product.availableToPurchase)
                    {

                        // Starts the platform store's purchase flow asynchronously; the outcome
                        // comes back through ProcessPurchase or OnPurchaseFailed.
                        m_StoreController.InitiatePurchase(product);
                    }
                    else
                    {

                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    // Not initialized: tells the player, starts initialization again so a later
                    // attempt can succeed, and ends processing with failure.
                    RaceCentral.UI.PopupManager.ShowNotification("IAP!", "Store Out of Order!\nTry again later.",PopupType.Information, null, RaceCentral.Enums.Size.Medium); 

                    InitializePurchasing();
                    MenuNavigationUIManager.instance.FinishProcessing(false);
                }
                
            }
            catch (Exception)
            {
                // Any exception thrown while starting the purchase is swallowed and reported to
                // the menu only as a failed processing.
                MenuNavigationUIManager.instance.FinishProcessing(false);
            }
        }

        /// <summary>
        /// Only meaningful after initialization and only on Apple players. Restored transactions
        /// are delivered one by one to ProcessPurchase, which grants them exactly like new
        /// purchases.
        /// </summary>
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {

                // The Apple extension comes from the provider stored in OnInitialized, which
                // IsInitialized has just checked.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // The callback ignores its result, so a failed restore leaves no trace here.
                apple.RestoreTransactions ((bool result) =>
                    {
                        // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                        // no purchases are available to be restored.
                    });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }


        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        /// <summary>
        /// Leaves the static controller null, so IsInitialized stays false and BuyProductID will
        /// try to initialize again on its next call.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("IAP THINGS FAILED");
            MenuNavigationUIManager.instance.FinishProcessing(false);
        }


        /// <summary>
        /// Validates the receipt and grants the matching reward. Every path returns Complete,
        /// including invalid receipts, so Unity IAP treats the transaction as finished and does not
        /// deliver it here again. A reward that fails to apply is therefore not retried by the
        /// store.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var validPurchase = true;
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
            Application.bundleIdentifier);
            // On Android, this will the Google receipt
            // On Apple devices, this will be the contents of the AppleInAppPurchaseReceipt.


            try
            {
                // Validate throws IAPSecurityException for a receipt that fails checks. Only that
                // exception is caught, so any other exception propagates out of ProcessPurchase.
                IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                foreach (IPurchaseReceipt productReceipt in result) {
               Debug.Log(productReceipt.productID);
               Debug.Log(productReceipt.purchaseDate);
               Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                // An invalid receipt skips the entire grant block below, including analytics and
                // FinishProcessing, and still falls through to return Complete.
                validPurchase = false;
            }


            if (validPurchase)
            {
                // Logged before the product is identified, so an id that matches none of the
                // branches below is still logged as a purchase.
                LogFacebookEvent(args);
                int coins = 0;
                int tickets = 0;


                bool isABundle = false;
                bool isAnAdMultiplier = false;
                bool isARewardMultiplier = false;

                // The ordinal comparisons set at most one of: a coin amount, a ticket amount, or
                // one of three flags. That guarantees exactly one branch of the grant chain below
                // runs. For example, consumable_money_2 gives coins = 99000, and tickets stays 0.
                if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableMoney1, StringComparison.Ordinal))
                {
                    coins = 30000;

                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableMoney2, StringComparison.Ordinal))
                {
                    coins = 99000;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableMoney3, StringComparison.Ordinal))
                {
                    coins = 350000;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableMoney4, StringComparison.Ordinal))
                {
                    coins = 1200000;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableTicket1, StringComparison.Ordinal))
                {
                    tickets = 30;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableTicket2, StringComparison.Ordinal))
                {
                    tickets = 99;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableTicket3, StringComparison.Ordinal))
                {
                    tickets = 360;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDConsumableTicket4, StringComparison.Ordinal))
                {
                    tickets = 950;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle1, StringComparison.Ordinal))
                {
                    // Bundle amounts are not set here; they are filled in inside the isABundle
                    // branch below, so coins and tickets are still 0 at this point.
                    isABundle = true;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle2, StringComparison.Ordinal))
                {
                    isABundle = true;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle3, StringComparison.Ordinal))
                {
                    isABundle = true;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle4, StringComparison.Ordinal))
                {
                    isABundle = true;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDDurableAdMultiplier, StringComparison.Ordinal))
                {
                    isAnAdMultiplier = true;
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDTimedRewardMultiplier, StringComparison.Ordinal))
                {
                    isARewardMultiplier = true;
                }

                // Recorded before the grant, so it holds this product's id even if a handler below
                // throws.
                itemOnPurchaseProcess = args.purchasedProduct.definition.id;


                // Reports the purchase id, localized price and currency code, together with the
                // receipt, to the game's analytics.
                Bellaria.AnalyticsSystem.CustomAnalyticEvents.VerifyPurchase(itemOnPurchaseProcess, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt, args.purchasedProduct.receipt);


                // With no subscriber, the coins go straight into PlayerProgression as an IAP stat
                // change.
                if (coins > 0)
                {
                    if (OnCoinsBought != null)
                    {
                        OnCoinsBought(coins);
                    }
                    else
                    {
                        AddCoins(coins);
                    }
                }
                else if (tickets > 0)
                {
                    if (OnTicketsBought != null)
                    {
                        OnTicketsBought(tickets);
                    }
                    else
                    {
                        AddTickets(tickets);
                    }
                }
                else if (isABundle)
                {
                    // Bundles 1 and 2 both resolve to 30000 coins and 30 tickets, bundle 3 to
                    // 200000 and 30, and bundle 4 to 350000 and 30.
                    if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle1, StringComparison.Ordinal))
                    {
                        coins = 30000;
                        tickets = 30;
                    }
                    else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle2, StringComparison.Ordinal))
                    {
                        coins = 30000;
                        tickets = 30;
                    }
                    else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle3, StringComparison.Ordinal))
                    {
                        coins = 200000;
                        tickets = 30;
                    }
                    else if (string.Equals(args.purchasedProduct.definition.id, kProductIdConsumableBundle4, StringComparison.Ordinal))
                    {
                        coins = 350000;
                        tickets = 30;
                    }
                    // A subscriber receives both amounts in one call; without one, coins and
                    // tickets are granted as two separate stat updates.
                    if (OnBundleBought != null)
                    {
                        OnBundleBought(coins, tickets);
                    }
                    else
                    {
                        AddCoins(coins);
                        AddTickets(tickets);
                    }
                }
                else if (isAnAdMultiplier)
                {
                    if (OnAdMultiplierBought != null)
                    {
                        OnAdMultiplierBought();
                    }
                    else
                    {
                        // The fallback asks the player API to store the current ad multiplier plus
                        // one. Unlike the reward multiplier, this path does not check
                        // PlayerProgression.Initialized first.
                        RaceCentralClient.PlayerApi.UpdateAdMultiplier(PlayerProgression.MultiplierData.AdMultiplier+1, null);
                    }


                }
                else if (isARewardMultiplier)
                {
                    if (OnRewardMultiplierBought != null)
                    {
                        OnRewardMultiplierBought();
                    }
                    else if (PlayerProgression.Initialized)
                    {
                        // Requests the current reward multiplier plus one, with 24 * 3 = 72 as the
                        // second argument. It runs only when PlayerProgression has initialized;
                        // otherwise the purchase is only logged and no multiplier is applied.
                        RaceCentralClient.PlayerApi.UpdateRewardMultiplier(PlayerProgression.MultiplierData.RewardMultiplier+1, 24 * 3, null);
                    }
                    else
                    {
                        Debug.Log("Is NOT initialized");
                    }
                }

                // Tells the menu the purchase succeeded. This runs only for valid receipts.
                MenuNavigationUIManager.instance.FinishProcessing(true);

            }


            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Reads a pending product id from PlayerPrefs, under a key that is the Base64 form of
        /// "IAPWAITING", and grants it through TryToClaimPurchase. The stored value must itself be
        /// Base64, or BaseDecoder will throw. Nothing here clears the key afterwards.
        /// </summary>
        internal void CheckAndClaimPending()
        {
            var currentRewardPayload = PlayerPrefs.GetString(BaseCoder("IAPWAITING"), string.Empty);
            if (currentRewardPayload != string.Empty)
            {
                TryToClaimPurchase(BaseDecoder(currentRewardPayload));
            }
        }

        /// <summary>
        /// Ends processing as a failure for every reason. The processing mask is additionally
        /// hidden only for UserCancelled and Unknown; all other reasons leave it to
        /// FinishProcessing.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            MenuNavigationUIManager.instance.FinishProcessing(false);

            switch (failureReason)
            {
                case PurchaseFailureReason.PurchasingUnavailable:
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    break;
                case PurchaseFailureReason.UserCancelled:
                    MenuNavigationUIManager.instance.ToggleProcessingMask(false);
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    break;
                case PurchaseFailureReason.Unknown:
                    MenuNavigationUIManager.instance.ToggleProcessingMask(false);
                    break;
                default:
                    break;
            }
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }


        /// <summary>
        /// StatsTransaction carries the amount in its first slot for coins; AddTickets uses the
        /// second slot.
        /// </summary>
        private void AddCoins(int amount)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(amount, 0, 0, 0), StatsChangeType.BoughtIap, RaceCentral.Azure.Models.Item.Default);
        }

        private void AddTickets(int amount)
        {
            PlayerProgression.UpdateStats(new StatsTransaction(0, amount, 0, 0), StatsChangeType.BoughtIap, RaceCentral.Azure.Models.Item.Default);
        }
        /// <summary>
        /// Applies the same reward table as ProcessPurchase to a bare product id. There is no
        /// receipt here and no bundle event: a bundle grants its coins and tickets through the
        /// separate coin and ticket paths, and the multipliers always go straight to the player
        /// API, even if multiplier events have subscribers. An unknown id grants nothing.
        /// </summary>
        private void TryToClaimPurchase(string purchase)
        {
            int coins = 0;
            int tickets = 0;

            if (string.Equals(purchase, kProductIDConsumableMoney1, StringComparison.Ordinal))
            {
                coins = 30000;
            }
            else if (string.Equals(purchase, kProductIDConsumableMoney2, StringComparison.Ordinal))
            {
                coins = 99000;
            }
            else if (string.Equals(purchase, kProductIDConsumableMoney3, StringComparison.Ordinal))
            {
                coins = 350000;
            }
            else if (string.Equals(purchase, kProductIDConsumableMoney4, StringComparison.Ordinal))
            {
                coins = 1200000;
            }
            else if (string.Equals(purchase, kProductIDConsumableTicket1, StringComparison.Ordinal))
            {
                tickets = 30;
            }
            else if (string.Equals(purchase, kProductIDConsumableTicket2, StringComparison.Ordinal))
            {
                tickets = 99;
            }
            else if (string.Equals(purchase, kProductIDConsumableTicket3, StringComparison.Ordinal))
            {
                tickets = 360;
            }
            else if (string.Equals(purchase, kProductIDConsumableTicket4, StringComparison.Ordinal))
            {
                tickets = 950;
            }
            else if (string.Equals(purchase, kProductIdConsumableBundle1, StringComparison.Ordinal))
            {
                // Bundle 3 here, for example, sets 200000 coins and 30 tickets, and both checks
                // below then run.
                tickets = 30;
                coins = 30000;
            }
            else if (string.Equals(purchase, kProductIdConsumableBundle2, StringComparison.Ordinal))
            {
                tickets = 30;
                coins = 30000;
            }
            else if (string.Equals(purchase, kProductIdConsumableBundle3, StringComparison.Ordinal))
            {
                tickets = 30;
                coins = 200000;
            }
            else if (string.Equals(purchase, kProductIdConsumableBundle4, StringComparison.Ordinal))
            {
                tickets = 30;
                coins = 350000;
            }
            else if (string.Equals(purchase, kProductIDDurableAdMultiplier, StringComparison.Ordinal))
            {
                // Here the ad multiplier goes straight to the player API, without checking for
                // event subscribers.
                RaceCentralClient.PlayerApi.UpdateAdMultiplier(PlayerProgression.MultiplierData.AdMultiplier+1, null);
            }
            else if (string.Equals(purchase, kProductIDTimedRewardMultiplier, StringComparison.Ordinal))
            {
                // Also called directly, with no check of PlayerProgression.Initialized, unlike the
                // matching branch in ProcessPurchase.
                RaceCentralClient.PlayerApi.UpdateRewardMultiplier(PlayerProgression.MultiplierData.RewardMultiplier+1, 24 * 3, null);
        }

        itemOnPurchaseProcess = purchase;


       

        // The coin and ticket checks are independent ifs, not else-ifs, so a bundle runs both of
        // them. Each one still defers to its event when that event has a subscriber.
        if (coins > 0)
        {
            if (OnCoinsBought != null)
            {
            
                OnCoinsBought(coins);
            }
            else
            {
                AddCoins(coins);
            }
        }
        if (tickets > 0)
        {
            if (OnTicketsBought != null)
            {
                OnTicketsBought(tickets);
            }
            else
            {
                AddTickets(tickets);
            }
        }
    }

    /// <summary>
    /// Encodes the string as UTF-8 and then as Base64, so "ab" becomes the bytes 0x61 0x62 and then
    /// "YWI=".
    /// </summary>
    public static string BaseCoder(string source)
    {
        byte[] encoded = System.Text.Encoding.UTF8.GetBytes(source);
        return System.Convert.ToBase64String(encoded);
    }

    /// <summary>
    /// Inverse of BaseCoder. Convert.FromBase64String throws FormatException on input that is not
    /// valid Base64.
    /// </summary>
    public static string BaseDecoder(string source)
    {
        byte[] decoded = System.Convert.FromBase64String(source);
        return System.Text.Encoding.UTF8.GetString(decoded);

    }

    /// <summary>
    /// Reports the purchase to the Facebook SDK only while a user is logged in; otherwise nothing
    /// is sent.
    /// </summary>
    public void LogFacebookEvent(PurchaseEventArgs args)
    {
        if (global::Facebook.Unity.FB.IsLoggedIn)
        {
            var dic = new System.Collections.Generic.Dictionary<string, object>();
            dic.Add("IAPID", args.purchasedProduct.definition.id);
            // localizedPrice is a decimal and is cast to float for LogPurchase, so very precise
            // prices can lose digits. The generic product id travels in the parameters dictionary
            // under the key "IAPID".
            global::Facebook.Unity.FB.LogPurchase((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, dic);
        }
    }
    }

}
