/*
 * Asset describing one upgradable bonus. The store product with id storeId holds the current level
 * in storedCount. The getters turn that level into an effect value, a progress ratio, the next
 * step and the next price, and each falls back to a base value when no product is found.
 */
using UnityEngine;

namespace Bonusator
{
    [CreateAssetMenu(fileName = "Bonus setup", menuName = "Beldera/Bonus setup")]
    public class BonusSetup : ScriptableObject
    {
        public string bonusName;
        public int storeId;

        public int minValue;
        public int maxIterations;

        public int[] steps;
        public int[] prices;

        private Store.Product product;

        /// <summary>
        /// Gets product. Product is refreshed in refPersist mode.
        /// </summary>
        /// <value>The product.</value>
        public Store.Product Product
        {
            get
            {
                // The product is fetched on first use and fetched again once it reports it is no
                // longer connected.
                if (product == null)
                {
                    product = Store.StoreManager.Instance.getProduct(storeId);
                }
                else if (!product.IsConnected())
                {
                    product = Store.StoreManager.Instance.getProduct(storeId);
                }

                return product;
            }
        }

        /// <summary>
        /// Sets product to default. Product reference must be reseted on game start if scriptable object persists refs.
        /// </summary>
        public void Reset()
        {
            product = null;
        }

        public int GetLimit()
        {
            Store.Product productNow = Product;
            if (productNow == null)
            {
                return minValue;
            }
            int itCount = productNow.storedCount;
            int limit = minValue;
            // Adds one step per level and reuses the last step once the levels pass the end of the
            // array: minValue 5, steps {2, 3} and storedCount 4 give 5+2+3+3+3 = 16.
            for (int i = 0; i < itCount; i++)
            {
                limit += steps[Mathf.Min(i, steps.Length - 1)];
            }
            return limit;
        }

        public float GetProgress()
        {
            Store.Product productNow = Product;
            // Without a product the level is zero, as in the other getters.
            if (productNow == null)
            {
                return 0;
            }
            // With maxIterations zero there is no upgrade left, so the progress is full.
            return maxIterations > 0 ? (float)productNow.storedCount / (float)maxIterations : 1;
        }

        public int GetNextDeltaIncrement()
        {
            Store.Product productNow = Product;
            if (productNow == null)
            {
                return steps[0];
            }
            // The increment of the next upgrade is the step at the current level, clamped to the
            // last entry; at level 0 it is steps[0].
            return steps[Mathf.Min(productNow.storedCount, steps.Length - 1)];
        }

        public void Upgrade()
        {
            Store.Product productNow = Product;
            // Levels stop at maxIterations, and without a product nothing changes.
            if (productNow != null && productNow.storedCount < maxIterations)
            {
                productNow.storedCount++;
            }
        }

        public int GetNextPrice()
        {
            if (prices.Length == 0)
            {
                return 0;
            }

            Store.Product productNow = Product;
            if (productNow == null)
            {
                return prices[0];
            }

            // Uses the same clamping as the steps: with prices {100, 250} the price is 100 at
            // level 0 and 250 from level 1 on.
            return prices[Mathf.Min(productNow.storedCount, prices.Length - 1)];
        }

        public bool Increasable()
        {
            Store.Product productNow = Product;
            if (productNow == null)
            {
                return false;
            }

            return productNow.storedCount < maxIterations;
        }
    }
}
