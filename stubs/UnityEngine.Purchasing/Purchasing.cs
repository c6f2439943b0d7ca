// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in: it initialises and lists the
// catalogue read from Resources/IAPProductCatalog.json and answers every purchase unpaid
// (OnPurchaseFailed). Only a test's own call may set FakeStore.answerPaid; nothing in the game or
// the player does.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize answers its listener at once, inside the call, where Unity IAP answers later; the
    /// catalogue items gathered in the builder become the FakeStore's products, and
    /// InitiatePurchase finds one by id and either reports it failed or, with answerPaid set, hands
    /// it to ProcessPurchase with a made-up transaction id and receipt.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum FakeStoreUIMode { Default, StandardUser }

    public class ProductCatalogItem
    {
        public string id;
        [JsonConverter(typeof(StringEnumConverter))]
        public ProductType type;
        public decimal price;
        public string currency;
    }

    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts { get { return products; } }

        public static ProductCatalog LoadDefaultCatalog()
        {
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null ? new ProductCatalog() : JsonConvert.DeserializeObject<ProductCatalog>(asset.text);
        }
    }

    public class StandardPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        /// <summary>
        /// The module argument is ignored here, unlike Unity IAP; the builder only gathers the
        /// catalogue items.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            builder.products.AddRange(catalog.allProducts);
        }
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
        public string transactionID;

        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        public Product[] all { get { return products.ToArray(); } }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Here only an empty product list makes initialisation fail; no store or network is
            // consulted.
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new FakeStore(listener, builder.products);
            Debug.Log("Purchasing initialised: " + string.Join(", ", builder.products.Select(p => p.id)));
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store behind the stand-in: no payment is ever taken, so every purchase fails.</summary>
    public class FakeStore : IStoreController, IExtensionProvider
    {
        /// <summary>Test-only: a test's own call may set it to have purchases answered paid.</summary>
        public static bool answerPaid;

        readonly IStoreListener listener;
        readonly ProductCollection collection;
        int transactions;

        internal FakeStore(IStoreListener listener, List<ProductCatalogItem> items)
        {
            this.listener = listener;
            collection = new ProductCollection(items.Select(i => new Product
            {
                definition = new ProductDefinition { id = i.id, type = i.type },
                metadata = new ProductMetadata { localizedPrice = i.price, isoCurrencyCode = i.currency }
            }).ToList());
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(string productId)
        {
            Product product = collection.WithID(productId);
            if (product == null)
            {
                Debug.LogWarning("Purchase of unknown product " + productId);
                return;
            }
            if (!answerPaid)
            {
                Debug.Log("Purchase of " + productId + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            // Transaction ids count up per FakeStore, so a new Initialize starts again at fake-1.
            product.transactionID = "fake-" + (++transactions);
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\"}";
            Debug.Log("Purchase of " + productId + " paid: " + listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }
    }
}
