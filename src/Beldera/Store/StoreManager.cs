using System;
using System.Collections.Generic;
using Beldera.JSONBase;
using Beldera.Persist;

namespace Store
{
    /// <summary>
    /// The in-game store: its products and categories, read from the Product and Category databases
    /// in Resources. How many of a product the player holds is kept through PersistData.
    /// </summary>
    public class StoreManager
    {
        private static StoreManager instance;
        public static StoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoreManager();
                }
                return instance;
            }
        }

        public Dictionary<int, Product> products = new Database<Product>("Product").data;
        public Dictionary<int, Category> categories = new Database<Category>("Category").data;

        public Product getProduct(int id)
        {
            Product product;
            return products.TryGetValue(id, out product) ? product : null;
        }
    }

    [Serializable]
    public class Product : Storable
    {
        public string name;
        public string productType;

        public int storedCount
        {
            get { return PersistData.Instance.Get<int>("store_" + id); }
            set { PersistData.Instance.Set("store_" + id, value); }
        }

        /// <summary>
        /// True while this is the store's product for its id.
        /// </summary>
        public bool IsConnected()
        {
            return StoreManager.Instance.getProduct(id) == this;
        }
    }

    [Serializable]
    public class Category : Storable
    {
        public string name;
    }
}
