/*
 * Supplies the id-to-name map for wearable items from the store's products, keeping only entries
 * of type WearableProduct. The map is rebuilt when it is missing or more than ten real-time
 * seconds old.
 */
using UnityEngine;
using Store;
using System.Collections.Generic;

namespace Beldera.Wearable2
{
	[CreateAssetMenu(fileName = "cloth setup", menuName = "Beldera/Wearable 2/cloth setup")]
	public class StoreClothSetup : ClothSetup
	{
		public float lastLoad;

		Dictionary<int, string> _ids;
		public override Dictionary<int, string> ids
		{
			get
			{
				if (_ids == null || (lastLoad + 10 < Time.realtimeSinceStartup))
				{
					_ids = new Dictionary<int, string>();
					foreach(KeyValuePair<int,Product> product in StoreManager.Instance.products)
					{
						if (product.Value.productType.Equals("WearableProduct")) _ids.Add(product.Key, product.Value.name);
					}

					lastLoad = Time.realtimeSinceStartup;
				}
				return _ids;
			}
		}

		public override void updateIds()
		{
			lastLoad = 0;
			_ids = null;

			// Reading ids here rebuilds the map immediately instead of on the next access.
			var l = ids.Count;
		}
	}
}
