// Stand-in for Unity's services: Social (sign-in not available), Unity IAP (purchases fail: unpaid), Unity Ads (a shown ad finishes) and Analytics (records nothing).
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string id => "";
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }

        static readonly ILocalUser s_LocalUser = new LocalUser();
        public static ILocalUser localUser => s_LocalUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void ShowAchievementsUI() { }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Pending }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// Both module arguments are ignored and a new empty builder is returned. In Unity IAP the
        /// modules decide which stores purchases go through.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            foreach (var p in products)
                if (!m_Products.Exists(x => x.id == p.id)) m_Products.Add(p);
            return this;
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The product type is dropped, whereas Unity IAP keeps it on the definition as type.
        /// </summary>
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; }
        public string storeSpecificId { get; }
    }

    // The editor's fake store prices every product this way.
    public class ProductMetadata
    {
        public string localizedPriceString => "$0.01";
        public string isoCurrencyCode => "USD";
        public decimal localizedPrice => 0.01m;
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every product is always purchasable here. In Unity IAP this comes from the store's
        /// product list.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public override string ToString() => definition.id;
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // Set only by tests: when true a purchase is paid (ProcessPurchase gets a receipt); otherwise every purchase fails.
        public static bool TestPaidPurchases;
        // The store signs a paid purchase's data (SHA1withRSA, as Google Play does); a server checks it with this public key.
        static readonly System.Security.Cryptography.RSA s_Key = System.Security.Cryptography.RSA.Create(2048);
        public static byte[] TestStoreKey => s_Key.ExportSubjectPublicKeyInfo();

        /// <summary>
        /// The listener is called back before Initialize returns, while Unity IAP initializes
        /// asynchronously and calls back later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var defs = builder.m_Products;
            if (defs.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var store = new Store(listener, new ProductCollection(defs.ConvertAll(d => new Product(d)).ToArray()));
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            readonly HashSet<string> m_Pending = new HashSet<string>();
            public Store(IStoreListener listener, ProductCollection products) { m_Listener = listener; this.products = products; }
            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (m_Pending.Contains(product.definition.id)) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending); return; }
                if (!TestPaidPurchases) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); return; }

                string tx = Guid.NewGuid().ToString("N");
                string json = JsonSerializer.Serialize(new Dictionary<string, object> {
                    ["orderId"] = "GPA." + tx, ["productId"] = product.definition.storeSpecificId,
                    ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["purchaseState"] = 0, ["purchaseToken"] = tx }, s_Json);
                string payload = JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = json, ["signature"] = Convert.ToBase64String(s_Key.SignData(System.Text.Encoding.UTF8.GetBytes(json),
                    System.Security.Cryptography.HashAlgorithmName.SHA1, System.Security.Cryptography.RSASignaturePadding.Pkcs1)) }, s_Json);
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { ["Store"] = "GooglePlay", ["TransactionID"] = tx, ["Payload"] = payload }, s_Json);
                // ProcessPurchase runs inside InitiatePurchase, while Unity IAP calls it later,
                // when the store answers.
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) m_Pending.Add(product.definition.id);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product == null) { Debug.LogError("Unable to confirm purchase with null Product"); return; }
                m_Pending.Remove(product.definition.id);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(true);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always ready, unlike Unity Ads, where readiness depends on an ad having been loaded.
        /// </summary>
        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;
        /// <summary>
        /// No ad is shown and the callback gets Finished at once. Unity Ads calls back only when
        /// the ad is closed, with the real outcome.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Finished);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) => AnalyticsResult.Ok;
    }
}
