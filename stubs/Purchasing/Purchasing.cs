// Stand-in for Unity IAP (UnityEngine.Purchasing) as Purchaser.cs calls it: a store with no payment behind it. It
// initialises with the products it is given (no store prices) and answers every purchase unpaid, with
// OnPurchaseFailed(PaymentDeclined). Only a test's own call to StandInStore.PayNextPurchase() makes the next one
// purchase succeed: ProcessPurchase then gets a receipt that the stand-in validator accepts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Purchases run in two steps: InitiatePurchase reads and clears the one-shot payNext flag when
    /// it is called, and a posted callback later either declines or records a new transaction id in
    /// paidTransactions. CrossPlatformValidator.Validate then removes that id, so each paid receipt
    /// validates once in this stub.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    // Store-specific product ids, keyed by store name.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }

        internal string For(string store, string fallback) { string id; return ids.TryGetValue(store, out id) ? id : fallback; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        // The stand-in presents itself as the Google Play store of the Android build.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product(new ProductDefinition(id, storeIDs.For(GooglePlay.Name, id), type)));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    // The stand-in store has no prices to give.
    public class ProductMetadata
    {
        public string localizedPriceString { get { return ""; } }
        public decimal localizedPrice { get { return 0m; } }
        public string isoCurrencyCode { get { return ""; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true in this stub, while Unity IAP reports whether the store actually offers the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; private set; }

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        // The store answers on the main thread on a later frame, as a real store does.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products.ToArray());
            Engine.MainThread.Post(_ => listener.OnInitialized(store, store), null);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool payNext;
        internal static readonly HashSet<string> paidTransactions = new HashSet<string>();
        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }

        /// <summary>For tests only: the next purchase is paid, and only that one.</summary>
        public static void PayNextPurchase() { payNext = true; }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            bool paid = payNext;
            payNext = false;
            Engine.MainThread.Post(_ =>
            {
                if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                string transaction = Guid.NewGuid().ToString("N");
                paidTransactions.Add(transaction);
                product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transaction + "\",\"ProductID\":\"" + product.definition.id + "\",\"Payload\":\"{}\"}";
                // The PurchaseProcessingResult returned here is ignored, so a Pending answer is
                // never redelivered in this stub, unlike Unity IAP, which keeps a pending purchase
                // until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }, null);
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

        // Nothing was ever bought here, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception { }

    // Checks a receipt against the transactions the stand-in store was paid for; any other receipt is invalid.
    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id are ignored in this stub, whereas Unity IAP's validator checks
        /// receipt signatures against them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            const string tx = "\"TransactionID\":\"", pid = "\"ProductID\":\"";
            string transaction = Field(unityIAPReceipt, tx), product = Field(unityIAPReceipt, pid);
            // Removing the transaction lets a receipt pass only once in this stub; Unity IAP's
            // validator only checks signatures, so the same valid receipt passes again.
            if (transaction == null || product == null || !StandInStore.paidTransactions.Remove(transaction)) throw new IAPSecurityException();
            return new IPurchaseReceipt[] { new Receipt { productID = product, transactionID = transaction, purchaseDate = DateTime.UtcNow } };
        }

        static string Field(string receipt, string key)
        {
            int i = receipt == null ? -1 : receipt.IndexOf(key, StringComparison.Ordinal);
            if (i < 0) return null;
            i += key.Length;
            int end = receipt.IndexOf('"', i);
            return end < 0 ? null : receipt.Substring(i, end - i);
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
            public DateTime purchaseDate { get; set; }
            public string transactionID { get; set; }
        }
    }

    // The project's generated store keys; the stand-in validator holds no keys.
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }

    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
