using UnityEngine.Purchasing;

namespace Beldera.InApp
{
    /// <summary>
    /// An object of the in-app store: IAPStoreManager tells it about its product (by GetId) when the
    /// store initialises, when the product is purchased and when a purchase fails.
    /// </summary>
    public interface IIAPStoreObject
    {
        string GetId();
        void UpdateObject(Product product);
        void ProcessPurchase(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
}
