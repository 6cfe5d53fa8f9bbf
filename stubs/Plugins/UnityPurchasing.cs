// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; only a test's StoreStandIn.GrantForTest makes a product owned.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False, Unsupported }
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    // The one way to make the store pay, for tests only: the product counts as owned from then on.
    public static class StoreStandIn
    {
        internal static readonly Dictionary<string, bool> owned = new Dictionary<string, bool>(); // id -> free trial

        public static void GrantForTest(string productId, bool freeTrial = false)
        {
            owned[productId] = freeTrial;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// A fixed price string for every product in this stub, whereas Unity IAP gives the store's
        /// localized price of each product.
        /// </summary>
        public string localizedPriceString => "$4.99";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool hasReceipt => StoreStandIn.owned.ContainsKey(definition.id);

        internal Product(string id, ProductType type)
        {
            definition = new ProductDefinition { id = id, type = type };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once with OnInitialized: the owned products are known before the game's other Start calls read them.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
            Debug.Log("Store: initialised with " + store.products.all.Length + " products");
            listener.OnInitialized(store, store);
        }
    }

    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        // Unpaid: a purchase fails a frame later as cancelled, unless a test granted the product.
        public void InitiatePurchase(Product product)
        {
            PluginRunner.NextFrame(() =>
            {
                if (product.hasReceipt)
                {
                    // The PurchaseProcessingResult the listener returns is ignored here, so
                    // Pending keeps nothing open; Unity IAP holds a Pending purchase until
                    // ConfirmPendingPurchase is called.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            });
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId) ?? new Product(productId, ProductType.Consumable));
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        // Owned (test-granted) products are processed again; the callback says whether any were.
        public void RestoreTransactions(Action<bool> callback)
        {
            PluginRunner.NextFrame(() =>
            {
                bool any = false;
                foreach (var product in products.all)
                {
                    if (product.hasReceipt)
                    {
                        any = true;
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                }
                callback(any);
            });
        }
    }

    public class SubscriptionInfo
    {
        internal string productId;
        internal Result subscribed, freeTrial;

        public string getProductId() => productId;
        public Result isSubscribed() => subscribed;
        public Result isFreeTrial() => freeTrial;
    }

    public class SubscriptionManager
    {
        readonly Product product;

        public SubscriptionManager(Product product, string intro_json)
        {
            // intro_json is ignored and no receipt is parsed: the answer comes only from
            // StoreStandIn, whereas Unity IAP's SubscriptionManager reads the product's store
            // receipt.
            this.product = product;
        }

        // Owned: subscribed, or (granted as a trial) in its free trial; not owned: neither.
        public SubscriptionInfo getSubscriptionInfo()
        {
            string id = product.definition.id;
            bool has = StoreStandIn.owned.TryGetValue(id, out bool trial);
            return new SubscriptionInfo
            {
                productId = id, subscribed = has && !trial ? Result.True : Result.False, freeTrial = has && trial ? Result.True : Result.False
            };
        }
    }
}
