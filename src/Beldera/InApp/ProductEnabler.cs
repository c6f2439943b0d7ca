/*
 * Turns a set of scene objects on or off depending on whether one product is owned. It
 * re-evaluates when enabled and whenever the store manager reports a purchase or a failure for
 * that id.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Beldera.InApp
{
    public class ProductEnabler : MonoBehaviour, IIAPStoreObject
    {

        public enum Behaviour { Enable, Disable }

        public string productId;

        public Behaviour ifPurchased;
        public GameObject[] objects;

        /// <summary>
        /// Registers first, then applies the current state, which falls back to the stored owned
        /// flag if the store is not ready yet.
        /// </summary>
        void OnEnable()
        {
            IAPStoreManager.Instance.AddObject(this);
            UpdateObject(IAPStoreManager.Instance.GetProduct(productId));
        }

        void OnDisable()
        {
            IAPStoreManager.Instance.RemoveObject(this);
        }

        public void ProcessPurchase(Product product)
        {
            UpdateObject(product);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            UpdateObject(product);
        }

        public void UpdateObject(Product product)
        {
            bool targetSet;
            // A receipt decides directly. Without a product or receipt, the manager's owned flag
            // decides, so ownership restored from storage still counts. Enable shows the objects
            // when owned; Disable shows them when not owned.
            if (product != null && product.hasReceipt)
            {
                targetSet = product.hasReceipt && ifPurchased == Behaviour.Enable
                    || !product.hasReceipt && ifPurchased == Behaviour.Disable;
            }
            else
            {
                bool purchased = IAPStoreManager.Instance.IsPurchased(productId);
                targetSet = purchased && ifPurchased == Behaviour.Enable
                    || !purchased && ifPurchased == Behaviour.Disable;
            }

            foreach (GameObject go in objects)
            {
                go.SetActive(targetSet);
            }
        }

        public string GetId()
        {
            return productId;
        }
    }
}
