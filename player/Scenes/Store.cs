using Beldera.InApp;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// The menu's in-app store: a buy button for the premium product, the offer it sits in (hidden once
    /// premium is owned) and the premium badge (shown once owned), each switched by a ProductEnabler.
    /// </summary>
    public class StoreScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var offer = new GameObject("PremiumOffer");
            var button = new GameObject("BuyPremium").AddComponent<BuyButton>();
            button.transform.SetParent(offer.transform);
            button.productId = "com.tetrun.premium";
            var badge = new GameObject("PremiumBadge");

            Enabler("PremiumOfferEnabler", "com.tetrun.premium", ProductEnabler.Behaviour.Disable, offer);
            Enabler("PremiumBadgeEnabler", "com.tetrun.premium", ProductEnabler.Behaviour.Enable, badge);
        }

        static void Enabler(string name, string productId, ProductEnabler.Behaviour ifPurchased, GameObject target)
        {
            var enabler = new GameObject(name).AddComponent<ProductEnabler>();
            enabler.productId = productId;
            enabler.ifPurchased = ifPurchased;
            enabler.objects = new[] { target };
        }
    }

    /// <summary>The store's buy button: its click (call BuyPremium.Click) starts the purchase.</summary>
    public class BuyButton : MonoBehaviour
    {
        public string productId;

        public void Click()
        {
            IAPStoreManager.Instance.InitiatePurchase(productId);
        }
    }
}
