/*
 * Wraps Unity IAP as a process-wide singleton. It loads the default product catalog, starts
 * purchasing, and keeps an owned flag for each non-consumable, mirrored into persisted data under
 * keys built by ToStoredKey. The constructor seeds these flags from storage before the store
 * answers. OnInitialized then merges the stored flags with store receipts, writes them back,
 * subscribes once to changes of those keys and refreshes every registered store object.
 * ProcessPurchase marks the product owned, notifies matching objects and sends an analytics event,
 * while OnPurchaseFailed only notifies matching objects.
 */
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine;
using System.Collections.Generic;
using System;
using Beldera.Persist;

namespace Beldera.InApp
{
    public class IAPStoreManager : IStoreListener
    {

        

        private const string STORE_PREFIX = "iap_";
        public const string SAVED_STATUS_PART_STRIP = "com.tetrun."; //if app id is com.tetrun.* the purchases are saved without this part: com.tetrun.purchase -> iap_purchase

        /// <summary>
        /// Created when the class is first used, so the catalog load and UnityPurchasing.Initialize
        /// run at that moment.
        /// </summary>
        private static IAPStoreManager instance = new IAPStoreManager();

        /// <summary>
        /// Static so the persistence subscription is made only once, even when OnInitialized runs
        /// again.
        /// </summary>
        private static bool callbackInitialized = false;
        /// <summary>
        /// Stored keys of the non-consumables, collected on the first initialization and handed to
        /// the subscription.
        /// </summary>
        private static List<string> persistCallback = new List<string>();

        private ProductCatalog catalog;

        // Unity IAP objects 
        protected IStoreController controller;
        protected IExtensionProvider extensions;

        /// <summary>
        /// Owned flag per non-consumable product id, keyed by the raw store id and not by the
        /// stored key.
        /// </summary>
        public Dictionary<string, bool> nonConsumable;

        public NonConsumableStatusChanged nonConsumableStatusChanged;

        private List<IIAPStoreObject> activeObjects = new List<IIAPStoreObject>();

        private IAPStoreManager()
        {
            catalog = ProductCatalog.LoadDefaultCatalog();

            StandardPurchasingModule mod = StandardPurchasingModule.Instance();
            mod.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(mod);
            IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, catalog);

            nonConsumable = new Dictionary<string, bool>();
            foreach (ProductCatalogItem item in catalog.allProducts)
            {
                // Only non-consumables are tracked; a stored value of 1 means owned, and any other
                // or missing value means not owned.
                if (item.type == ProductType.NonConsumable)
                    nonConsumable.Add(item.id, PersistData.Instance.Get<int>(ToStoredKey(item.id)) == 1);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public static string ToStoredKey(string key)
        {
            // Removes the prefix wherever it occurs, then prepends iap_; an id without the prefix
            // such as gold_pack becomes iap_gold_pack.
            return STORE_PREFIX + key.Replace(SAVED_STATUS_PART_STRIP, string.Empty);
        }

        public static IAPStoreManager Instance
        {
            get { return instance; }
        }
        public IStoreController StoreController
        {
            get { return controller; }
        }
        public IExtensionProvider ExtensionProvider
        {
            get { return extensions; }
        }

        public bool HasProductInCatalog(string productID)
        {
            foreach (ProductCatalogItem item in catalog.allProducts)
            {
                if (item.id == productID)
                {
                    return true;
                }
            }
            return false;
        }

        public Product GetProduct(string productID)
        {
            // Returns null before the store has initialized, so callers must handle a missing
            // product.
            if (controller != null)
            {
                return controller.products.WithID(productID);
            }
            else
            {
                return null;
            }
        }

        public bool IsPurchased(string product)
        {
            // Unknown ids, including consumables, report false.
            if (nonConsumable.ContainsKey(product))
            {
                return nonConsumable[product];
            }
            return false;
        }

        public void AddObject(IIAPStoreObject obj)
        {
            activeObjects.Add(obj);
        }

        public void RemoveObject(IIAPStoreObject obj)
        {
            activeObjects.Remove(obj);
        }

        public void InitiatePurchase(string productID)
        {
            // A purchase requested before initialization is refused with an error and not queued.
            if(controller == null)
            {
                Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
                return;
            }

            controller.InitiatePurchase(productID);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Skips a second run within the same frame after the first initialization, so a reload
            // raised during that frame does not repeat the work.
            if (lastFrameLoaded > 0 && lastFrameLoaded == Time.frameCount && callbackInitialized)
            {
                return;
            }

            this.controller = controller;
            this.extensions = extensions;
            if (persistCallback == null)
            {
                persistCallback = new List<string>();
            }
            else
            {
                persistCallback.Clear();
            }

            foreach (Product product in controller.products.all)
            {
                if (product.definition.type == ProductType.NonConsumable)
                {
                    string statusKey = ToStoredKey(product.definition.id);
                    if (!callbackInitialized)
                    {
                        persistCallback.Add(statusKey);
                    }

                    // Ownership only accumulates: a stored 1 or a store receipt makes it true, and
                    // a missing receipt never clears a stored 1.
                    bool newStatus = PersistData.Instance.Get<int>(statusKey) == 1
                    || controller.products.WithID(product.definition.id).hasReceipt;

                    if (nonConsumable.ContainsKey(product.definition.id))
                    {
                        nonConsumable[product.definition.id] = newStatus;
                    }
                    else
                    {
                        nonConsumable.Add(product.definition.id, newStatus);
                    }

                    // Writes the merged flag back so that a receipt found by the store is also
                    // kept in persisted data.
                    PersistData.Instance.Set(statusKey, nonConsumable[product.definition.id] ? 1 : 0);
                }
            }

            if (!callbackInitialized)
            {
                // Only changes with a server source re-run initialization, through
                // ReloadInitiailzation.
                PersistData.Instance.Subscribe(ReloadInitiailzation, persistCallback.ToArray());
                callbackInitialized = true;
            }

            // Iterates a copy so objects can register or unregister while they are being updated.
            foreach (IIAPStoreObject item in activeObjects.ToArray())
            {
                item.UpdateObject(controller.products.WithID(item.GetId()));
            }
            // Records the frame for the same-frame guard at the top.
            lastFrameLoaded = Time.frameCount;
        }

        private void ReloadInitiailzation(Source source)
        {
            // Re-merges the new server data with store receipts, using the stored controller.
            if (source == Source.Server)
                OnInitialized(controller, extensions);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError(string.Format("Purchasing failed to initialize. Reason: {0}", error.ToString()));
        }


        private static int lastFrameLoaded = 0;

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Unlock the appropriate content here.
            if (e.purchasedProduct.definition.type == ProductType.NonConsumable)
            {
                // Sets the owned flag in memory and storage before notifying objects, so
                // IsPurchased already returns true inside their callbacks.
                if (nonConsumable.ContainsKey(e.purchasedProduct.definition.id))
                {
                    nonConsumable[e.purchasedProduct.definition.id] = true;
                }
                else
                {
                    nonConsumable.Add(e.purchasedProduct.definition.id, true);
                }

                PersistData.Instance.Set(ToStoredKey(e.purchasedProduct.definition.id), 1);
            }

            foreach (IIAPStoreObject item in activeObjects.ToArray())
            {
                if (item.GetId() == e.purchasedProduct.definition.id)
                {
                    item.ProcessPurchase(e.purchasedProduct);
                }
            }

            // Sent for every product type, consumables included, with the id, transaction,
            // localized price and currency.
            Beldera.Gameserver.API.CustomEvent("purchase_processed"
                    , new Dictionary<string, object>()
                    {
                        { "product", e.purchasedProduct.definition.id },
                        { "transaction", e.purchasedProduct.transactionID },
                        { "price", e.purchasedProduct.metadata.localizedPrice.ToString() },
                        { "currency", e.purchasedProduct.metadata.isoCurrencyCode },
                        { "platform", Application.platform },
                        { "type", typeof(StandardPurchasingModule).Name}
                    });


            // Return a flag indicating whether this product has completely been
            // received, or if the application needs to be reminded of this
            // purchase at next app launch. Use PurchaseProcessingResult.Pending
            // when still saving purchased products to the cloud, and when that save
            // is delayed.
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail.
            // Consider showing your UI indicating that the purchase was not completed.
            foreach (IIAPStoreObject item in activeObjects.ToArray())
            {
                // Only objects bound to the failed product's id are told.
                if (item.GetId() == product.definition.id)
                {
                    item.OnPurchaseFailed(product, reason);
                }
            }
        }

    }
}
