/*
 * Describes one wearable item as a serializable record: its texture, three tint colours, draw
 * priority, category, optional physics parts to spawn and an optional stamp. The Layer reference
 * is not serialized. OnBeforeSerialize stores only the layer's name, and after deserialization
 * assignLayer looks that name up among the context's setup layers to restore the reference. Items
 * sort by priority, and Part holds an item id plus an unserialized Item reference.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

namespace Beldera.Wearable2
{
	[System.Serializable]
	public class Item : ISerializationCallbackReceiver, System.IComparable<Item>
	{
		[System.NonSerialized]
		[HideInInspector]
		public Layer layer;

		[SerializeField]
		[HideInInspector]
		string layerName;

		[ReadOnly]
		[HideInInspector]
		[Group("Item info")]
		public int id;
		[ReadOnly]
		[HideInInspector]
		[Group("Item info")]
		public string name;
		[ReadOnly]
		[HideInInspector]
		[Group("Item info")]
		public ClothSetup context;

		public Texture2D texture;

		public int priority = 0;
		public Category category;

		public Color color = Color.white;
		public Color color2 = Color.black;
		public Color color3 = Color.black;

		public bool hasPhysicsPart;

		[Inspect("physics")]
		public SpawnablePart[] physicsObject;

		public bool hasAditionalStamp;

		[Inspect("stamp")]
		[DisplayAsParent(true)]
		public AdditionalStamp stampSetup = new AdditionalStamp();

		[SerializeField]
		public RealLink[] promoLinks;

		[System.Serializable]
		public class RealLink
		{
			public string url;
			public Color color;
			public Sprite icon;
		}


		public Item(ClothSetup context, int id, Layer layer)
		{
			this.context = context;
			this.id = id;
			this.layer = layer;
			// name stays null when the context has no entry for this id.
			if(context.ids.ContainsKey(id)) name = context.ids[id];
		}

		/// <summary>
		/// physics and stamp are the method names given to the Inspect attributes on physicsObject
		/// and stampSetup, and they return the toggles those fields depend on.
		/// </summary>
		bool physics()
		{
			return hasPhysicsPart;
		}
		bool stamp()
		{
			return hasAditionalStamp;
		}

		[Inspect]
		public void delete()
		{
			context.DeleteItem(this);
		}

		public override string ToString()
		{
			return string.Format("[{0}-{1}] {2}",layer!=null?layer.name:string.Empty, id, name);
		}

		public void OnBeforeSerialize()
		{
			// An empty layer name keeps the previously stored name, so the link survives a blank
			// rename. A missing layer clears the stored name.
			layerName = layer == null ? string.Empty : (layer.name.Equals(string.Empty)) ? layerName : layer.name;
		}

		public void assignLayer()
		{
			if ((context.setup != null) && (context.setup.layers != null))
			{
				for (int i = 0; i < context.setup.layers.Length; i++)
				{
					// The first layer with a matching name wins. If none matches, or the setup or
					// its layers are null, layer keeps its current value.
					if (context.setup.layers[i].name.Equals(layerName))
					{
						layer = context.setup.layers[i];
						break;
					}
				}
			}
		}

	    public void OnAfterDeserialize()
	    {
			assignLayer();
	    }

		public int CompareTo(Item other)
		{
			if (other == null) return 1;

			// Lower priority sorts first, so List.Sort orders items ascending. Any item compares
			// greater than null.
			return priority.CompareTo(other.priority);
		}
	}

	[System.Serializable]
	public class Layer
	{
		public string name;

		public Color maskColor;
		public Color detailMaskColor;

		public LayerMode mode;

		public bool MaskByAlpha;

		public float colorCorelationWitdth = 0.1f;

		public float maxCorelation = 0.1f;

		public override string ToString()
		{
			// Only the red channel of each mask colour is shown, rounded to three decimals; for
			// example 0.12345 becomes 0.123.
			return name + " ( "
				+ Mathf.Round(maskColor.r * 1000) / 1000 + " | "
				+ Mathf.Round(detailMaskColor.r * 1000) / 1000 + " )";
		}
	}
	public class Part : MonoBehaviour
	{
		public int itemId;

		[System.NonSerialized]
		[HideInInspector]
		public Item item;
	}

	[System.Serializable]
	public class SpawnablePart
	{
		[ExpandableAttribute(false)]
		[Restrict("possibleNames", RestrictDisplay.Toolbox)]
		public StructureItem parentId;
		public Part prefab;
		public Category onlyWithCategory;

		public bool skipNextPartsIfSpawned;

		[HideInInspector]
		public static List<StructureItem> parents;

		/// <summary>
		/// Returns the static parents list shared by every SpawnablePart, which the Restrict
		/// attribute on parentId offers as choices. It stays null until something assigns it.
		/// </summary>
		public List<StructureItem> possibleNames()
		{
			return parents;
		}
	}
}
