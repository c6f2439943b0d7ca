using UnityEngine;
using System.Collections.Generic;

namespace Beldera.Wearable2
{
	/// <summary>
	/// The clothing items and the ids worn by default. Items are linked to this setup and their
	/// layers when first read.
	/// </summary>
	[CreateAssetMenu(fileName = "cloth setup", menuName = "Beldera/Wearable 2/items")]
	public class ClothSetup : ScriptableObject
	{
		public WearableSetup setup;
		public int[] defaultIds;

		[SerializeField]
		List<Item> _items = new List<Item>();

		public Item[] items
		{
			get
			{
				for (int i = 0; i < _items.Count; i++)
				{
					if (_items[i].context != this)
					{
						_items[i].context = this;
						_items[i].assignLayer();
					}
				}
				return _items.ToArray();
			}
		}

		/// <summary>Item names by id, from the items themselves.</summary>
		public virtual Dictionary<int, string> ids
		{
			get
			{
				Dictionary<int, string> names = new Dictionary<int, string>();
				foreach (Item item in _items) names[item.id] = item.name;
				return names;
			}
		}

		public virtual void updateIds()
		{
		}

		public Item GetItem(int id)
		{
			foreach (Item item in items)
			{
				if (item.id == id) return item;
			}
			return null;
		}

		public bool hasItem(int id)
		{
			return GetItem(id) != null;
		}

		public void AddItem(int id, Layer layer)
		{
			_items.Add(new Item(this, id, layer));
		}

		public void DeleteItem(Item item)
		{
			_items.Remove(item);
		}
	}

	[System.Flags]
	public enum Category
	{
		None = 0,
		All = ~0
	}

	/// <summary>Slot: one worn item per layer; Multiple: items on a layer are worn together.</summary>
	public enum LayerMode
	{
		Slot,
		Multiple
	}

	/// <summary>A picture stamped onto an item's area: the clip of the texture, placed at offset and scaled.</summary>
	[System.Serializable]
	public class AdditionalStamp
	{
		public Texture2D texture;
		public Vector2 offset;
		public Rect clip;
		public Vector2 scale = Vector2.one;
	}
}
