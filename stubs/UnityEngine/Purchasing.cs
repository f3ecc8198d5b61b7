// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension).
// Every product is on sale at $0.99. A purchase is declined (unpaid) unless a test's own call has approved
// purchases with UnityPurchasing.ApprovePurchasesForTests; then it comes with a receipt of the platform's store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) _ids.Add(new KeyValuePair<string, string>(store, id));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public sealed class ProductMetadata
    {
        public string localizedPriceString => "$0.99";
        public decimal localizedPrice => 0.99m;
        public string isoCurrencyCode => "USD";
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => receipt != null;
    }

    public sealed class ProductCollection
    {
        internal List<Product> All = new List<Product>();

        public Product WithID(string id) => All.FirstOrDefault(p => p.definition.id == id);
    }

    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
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

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public sealed class ConfigurationBuilder
    {
        internal List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// <summary>
        /// The store IDs are dropped. Unity uses them to map the product to each store's own
        /// identifier.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool _approve;

        // Stand-in-only, for tests alone: purchases are paid from now on (false: declined again).
        public static void ApprovePurchasesForTests(bool approve) => _approve = approve;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            store.products.All.AddRange(builder.Products.Select(d => new Product { definition = d }));
            // Calls OnInitialized at once, inside Initialize, and never OnInitializeFailed. Unity
            // initializes asynchronously and can fail.
            listener.OnInitialized(store, store);
        }

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;
            private int _transactions;

            public Store(IStoreListener listener) { _listener = listener; }

            public ProductCollection products { get; } = new ProductCollection();
            public List<Product> Confirmed { get; } = new List<Product>();

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (!_approve)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "T" + (++_transactions);
                product.receipt = Receipt(product);
                // The returned result is ignored, so Pending is never re-delivered. Only products
                // passed to ConfirmPendingPurchase count as owned for RestoreTransactions.
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            private static string Receipt(Product product)
            {
                string store = "fake";
                string payload = string.Empty;
                if (Application.platform == RuntimePlatform.Android)
                {
                    store = "GooglePlay";
                    string json = JsonSerializer.Serialize(new Dictionary<string, object>
                    {
                        { "orderId", "GPA." + product.transactionID }, { "productId", product.definition.id },
                        { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 },
                        { "purchaseToken", Guid.NewGuid().ToString() }
                    });
                    payload = JsonSerializer.Serialize(new Dictionary<string, string>
                    {
                        { "json", json }, { "signature", Convert.ToBase64String(Guid.NewGuid().ToByteArray()) }
                    });
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    store = "AppleAppStore";
                    payload = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(product.definition.id + ":" + product.transactionID));
                }
                return JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", store }, { "TransactionID", product.transactionID }, { "Payload", payload }
                });
            }

            public void ConfirmPendingPurchase(Product product) => Confirmed.Add(product);

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                // Replays only confirmed non-consumables of this store instance, on any platform.
                // Unity asks Apple's store for the account's earlier purchases.
                foreach (var product in Confirmed.Where(p => p.definition.type != ProductType.Consumable).ToArray())
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                callback(true);
            }
        }
    }
}
