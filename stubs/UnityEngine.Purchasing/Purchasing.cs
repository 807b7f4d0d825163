// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid. Initialization completes with the configured products, none with a receipt; a purchase fails with PurchasingUnavailable unless a test has called UnityPurchasing.TestApprovePurchase for that product.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule { }

    public interface IStoreConfiguration { }

    public interface IStoreExtension { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IAppleExtensions : IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>A product's id in each store, filled with collection initializers: { id, storeName }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeToId = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                storeToId[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeToId.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    /// <summary>The store's description of a product; this store has none, so the fields are empty.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata()
        {
            localizedPriceString = string.Empty;
            isoCurrencyCode = string.Empty;
            localizedPrice = 0m;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>False: this store offers nothing for sale.</summary>
        public bool availableToPurchase { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            availableToPurchase = false;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                    return product;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        internal readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }

        internal class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string PublicKey { get; private set; }

            /// <summary>
            /// This stub only stores the key and nothing reads it; Unity IAP's Google Play store
            /// uses it to check the signatures of purchases.
            /// </summary>
            public void SetPublicKey(string key)
            {
                PublicKey = key;
            }
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<IPurchasingModule> modules = new List<IPurchasingModule>();
        private readonly List<ProductDefinition> productList = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            ConfigurationBuilder builder = new ConfigurationBuilder();
            builder.modules.Add(first);
            builder.modules.AddRange(rest);
            return builder;
        }

        public IEnumerable<ProductDefinition> products { get { return productList; } }

        /// <summary>A second product with the same id replaces the first.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            productList.RemoveAll(p => p.id == id);
            productList.Add(new ProductDefinition(id, type));
            return this;
        }

        /// <summary>
        /// The store IDs are ignored in this stub, so the product keeps its own id in every store;
        /// Unity IAP uses them to map the product to each store's own id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }

        /// <summary>The configuration of type T that one of the modules provides.</summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            foreach (IPurchasingModule module in modules)
            {
                StandardPurchasingModule standard = module as StandardPurchasingModule;
                if (standard != null && standard.googlePlay is T)
                    return (T)(object)standard.googlePlay;
            }
            throw new ArgumentException("No module provides the configuration " + typeof(T).Name);
        }
    }

    public static class UnityPurchasing
    {
        private static readonly HashSet<string> approvedPurchases = new HashSet<string>();

        /// <summary>Completes at once: the listener hears OnInitialized with the builder's products, none bought.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
                products.Add(new Product(definition));
            // The listener hears OnInitialized before Initialize returns, and OnInitializeFailed
            // is never called; in Unity IAP, initialization completes later and can fail.
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products.ToArray())), new ExtensionProvider());
        }

        /// <summary>
        /// For tests only, never called by the game: the next purchase of productId (the store id that
        /// InitiatePurchase names) is paid for, and the listener hears ProcessPurchase instead of a failure.
        /// </summary>
        public static void TestApprovePurchase(string productId)
        {
            approvedPurchases.Add(productId);
        }

        internal static bool TakeApproval(string productId)
        {
            return approvedPurchases.Remove(productId);
        }

        /// <summary>The receipts of the paid purchases: transaction id, product id and receipt.</summary>
        private static readonly Dictionary<string, KeyValuePair<string, string>> issuedReceipts = new Dictionary<string, KeyValuePair<string, string>>();

        /// <summary>
        /// What a server asks the store (the game server's stand-in asks it): whether this store issued
        /// that receipt for a paid purchase of productId in that transaction.
        /// </summary>
        internal static bool IssuedReceipt(string transactionId, string productId, string receipt)
        {
            KeyValuePair<string, string> issued;
            lock (issuedReceipts)
                return issuedReceipts.TryGetValue(transactionId, out issued) && issued.Key == productId && issued.Value == receipt;
        }

        private class ExtensionProvider : IExtensionProvider
        {
            private readonly AppleExtensions apple = new AppleExtensions();

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (apple is T)
                    return (T)(object)apple;
                return default(T);
            }
        }

        private class AppleExtensions : IAppleExtensions { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly HashSet<Product> pending = new HashSet<Product>();

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId, string payload)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Debug.LogErrorFormat("Unable to purchase unknown product with id: {0}", productId);
                    listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (pending.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!TakeApproval(productId))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = string.Format("{{\"Store\":\"TestStore\",\"TransactionID\":\"{0}\",\"Payload\":\"{1}\"}}", product.transactionID, payload);
                lock (issuedReceipts)
                    issuedReceipts[product.transactionID] = new KeyValuePair<string, string>(productId, product.receipt);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    pending.Add(product);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                pending.Remove(product);
            }
        }
    }
}
