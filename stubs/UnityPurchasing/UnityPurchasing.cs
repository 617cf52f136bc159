// Stand-in for the Unity IAP service (UnityEngine.Purchasing): the app store and its billing. Initialising
// works and lists the products the builder was given; a purchase is never paid: it ends in OnPurchaseFailed.
// Only a test's own call may set CompletePurchases, so that a purchase reaches ProcessPurchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelledPurchase, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string store in stores) m_ids[store] = id; }
        public IEnumerator GetEnumerator() { return m_ids.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata { }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_products;
        internal ProductCollection(List<Product> products) { m_products = products; }
        public Product[] all { get { return m_products.ToArray(); } }
        public Product WithID(string id) { return m_products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // storeIDs is ignored here: the store-specific id is always the product id, whereas
            // Unity IAP takes it from the IDs given for the current store.
            ProductDefinition definition = new ProductDefinition { id = id, storeSpecificId = id, type = type };
            Products.Add(new Product { definition = definition, metadata = new ProductMetadata(), availableToPurchase = true });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>For tests only: when set, the store pays for a purchase and hands it to ProcessPurchase.</summary>
        public static bool CompletePurchases { get; set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[store] initialised with products: " + string.Join(", ", builder.Products.Select(p => p.definition.id)));
            // OnInitialized runs synchronously, before Initialize returns. Unity IAP calls it
            // later, once the store has answered.
            listener.OnInitialized(new StoreController(listener, new ProductCollection(builder.Products)), new ExtensionProvider());
        }

        internal static void Reset() { CompletePurchases = false; }

        class StoreController : IStoreController
        {
            readonly IStoreListener m_listener;
            public ProductCollection products { get; }

            public StoreController(IStoreListener listener, ProductCollection collection) { m_listener = listener; products = collection; }

            public void InitiatePurchase(Product product)
            {
                if (!CompletePurchases)
                {
                    Debug.Log("[store] the purchase of " + product.definition.id + " was not paid");
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                Debug.Log("[store] the purchase of " + product.definition.id + " was paid");
                // The returned PurchaseProcessingResult is ignored here, so Pending leaves nothing
                // pending, unlike in Unity IAP.
                m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }

        class ExtensionProvider : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }
            /// <summary>
            /// Reports success at once without restoring any purchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }
    }
}
