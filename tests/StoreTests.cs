/*
 * Tests the in-app store flow on the menu scene: initialisation from the product catalogue,
 * purchases that fail or succeed, and ProductEnabler objects that switch between the offer and the
 * owned badge. Launch replaces IAPStoreManager's static instance by reflection before starting, so
 * each test gets a new manager. FakeStore.answerPaid decides whether a purchase comes back paid,
 * and it is reset in finally so a failing call does not carry it into later tests. Ownership is
 * stored in PersistData under iap_premium, which carries over to a later launch on the same data
 * folder.
 */
using System;
using System.Reflection;
using Beldera.InApp;
using Beldera.Persist;
using GamePlayer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        /// <summary>
        /// A new app launch on the menu: IAPStoreManager is made once per process (its static field),
        /// so each test makes it anew on its own fresh data folder.
        /// </summary>
        static Game Launch(string dataPath = null)
        {
            var game = new Game(null, dataPath);
            // The field is private and static, so reflection replaces it. The non-public
            // constructor is reached through Activator with its nonPublic argument set to true.
            typeof(IAPStoreManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(IAPStoreManager), true));
            Player.Start("menu");
            // One frame after the start lets the scene's objects run before the test reads them.
            game.Run("frames 1");
            return game;
        }

        /// <summary>
        /// Returns the first object an enabler controls: the offer for PremiumOfferEnabler and the
        /// badge for PremiumBadgeEnabler, as the assertions read them.
        /// </summary>
        static GameObject Target(string enabler) { return GameObject.Find(enabler).GetComponent<ProductEnabler>().objects[0]; }

        [Fact]
        public void StoreInitialisesFromTheCatalogueWithNothingOwned()
        {
            using var game = Launch();
            Product[] products = IAPStoreManager.Instance.StoreController.products.all;
            // The catalogue holds two products. Each one resolves by id to the same Product
            // object, and none is owned on a fresh data folder.
            Assert.Equal(2, products.Length);
            foreach (Product product in products)
            {
                Assert.Same(product, IAPStoreManager.Instance.GetProduct(product.definition.id));
                Assert.False(IAPStoreManager.Instance.IsPurchased(product.definition.id));
            }
            Assert.True(Target("PremiumOfferEnabler").activeSelf);
            Assert.False(Target("PremiumBadgeEnabler").activeSelf);
        }

        [Fact]
        public void UnpaidPurchaseReachesEveryEnablerAndOwnsNothing()
        {
            using var game = Launch();
            // Both enablers' objects are set to the owned look; the failure must reach each to set them back.
            Target("PremiumOfferEnabler").SetActive(false);
            Target("PremiumBadgeEnabler").SetActive(true);
            game.Run("call BuyPremium.Click", "frames 1");

            Assert.True(Target("PremiumOfferEnabler").activeSelf);
            Assert.False(Target("PremiumBadgeEnabler").activeSelf);
            Assert.False(IAPStoreManager.Instance.IsPurchased("com.tetrun.premium"));
            // An unpaid purchase stores no ownership flag, so Get returns the default zero.
            Assert.Equal(0, PersistData.Instance.Get<int>("iap_premium"));
        }

        [Fact]
        public void PaidPurchaseIsStoredOwnedSentAndSwitchesTheEnablersAlsoOnTheNextLaunch()
        {
            string dataPath;
            using (var game = Launch())
            {
                dataPath = game.DataPath;
                FakeStore.answerPaid = true;
                try { game.Run("call BuyPremium.Click", "frames 1"); }
                finally { FakeStore.answerPaid = false; }

                Assert.Equal(1, PersistData.Instance.Get<int>("iap_premium"));
                Assert.True(IAPStoreManager.Instance.IsPurchased("com.tetrun.premium"));
                // Only the bought product becomes owned; the other catalogue product stays
                // unowned.
                Assert.False(IAPStoreManager.Instance.IsPurchased("com.tetrun.gestureall"));
                Assert.False(Target("PremiumOfferEnabler").activeSelf);
                Assert.True(Target("PremiumBadgeEnabler").activeSelf);
                // The analytics line is matched only by its start, so any fields after the product
                // id do not affect the check.
                Assert.True(game.Logged("#analytics# purchase_processed {\"product\":\"com.tetrun.premium\""));
            }
            // The next launch's store has no receipt: the stored flag keeps the product owned.
            using (var game = Launch(dataPath))
            {
                Assert.True(IAPStoreManager.Instance.IsPurchased("com.tetrun.premium"));
                Assert.False(Target("PremiumOfferEnabler").activeSelf);
                Assert.True(Target("PremiumBadgeEnabler").activeSelf);
            }
            Launch().Dispose(); // later tests start with nothing owned
        }

        /// <summary>The offer's enabler sits on the offer it hides, so owning premium disables it while the store tells the enablers.</summary>
        static void OfferEnablerOnTheOffer()
        {
            GameObject enabler = GameObject.Find("PremiumOfferEnabler");
            // The enabler's own object is listed after the offer, so it is switched off partway
            // through its own list while the store is still notifying enablers.
            enabler.GetComponent<ProductEnabler>().objects = new[] { Target("PremiumOfferEnabler"), enabler };
        }

        [Fact]
        public void PaidPurchaseReachesEveryEnablerWhenOneHidesItself()
        {
            using (var game = Launch())
            {
                OfferEnablerOnTheOffer();
                FakeStore.answerPaid = true;
                try { game.Run("call BuyPremium.Click", "frames 1"); }
                finally { FakeStore.answerPaid = false; }
                // The badge enabler is still reached even though the offer enabler turned itself
                // off during the same notification.
                Assert.True(Target("PremiumBadgeEnabler").activeSelf);
                Assert.True(game.Logged("#analytics# purchase_processed"));
            }
            Launch().Dispose();
        }

        [Fact]
        public void ReloadFromTheServerReachesEveryEnablerWhenOneHidesItself()
        {
            using (var game = Launch())
            {
                OfferEnablerOnTheOffer();
                PersistData.Instance.Set("iap_premium", 1, true, Source.Server, false); // bought on another device
                // Calling OnInitialized again with the current controller and extensions re-runs
                // the start-up check, so the stored flag is passed to the enablers.
                IAPStoreManager.Instance.OnInitialized(IAPStoreManager.Instance.StoreController, IAPStoreManager.Instance.ExtensionProvider);
                Assert.True(Target("PremiumBadgeEnabler").activeSelf);
            }
            Launch().Dispose();
        }
    }
}
