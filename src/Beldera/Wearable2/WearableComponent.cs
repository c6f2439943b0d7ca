/*
 * Dresses a character from a list of worn item ids. It loads the ids from persistent data, falling
 * back to the cloth setup's defaults, sorts the matching items by priority, runs their textures
 * and stamps through a processing material into one render texture, and spawns their physics
 * prefabs under root. LoadCloths, setItem and server updates all end in UpdateCloths, which
 * rebuilds everything from scratch. SaveCloths writes the ids back only when they differ from the
 * last saved set. The inspector members let an editor pick a layer and an unused store id and add
 * a new item to the cloth setup.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldera.Persist;
using System.Linq;
using AdvancedInspector;

namespace Beldera.Wearable2
{
	[ExecuteInEditMode]
	public class WearableComponent : MonoBehaviour
	{
		/// <summary>
		/// Persistence key shared by saving, loading and the change subscription in Start.
		/// </summary>
		public const string wearedIdKey = "wearedId";

		public ClothSetup cloth;

		public Material materialToOverwrite;
		public Material processingMaterial;

		public int TEXTURE_SIZE = 1024;

		public int[] wearedIds;
		/// <summary>
		/// Copy of the ids as last saved or loaded, compared in SaveCloths to skip writes that
		/// would change nothing.
		/// </summary>
		int[] lastSavedIds;
		/// <summary>
		/// Items for wearedIds in priority order. The loop in UpdateCloths skips null entries.
		/// </summary>
		Item[] toLoad;

		public Transform root;

		[Group("Create", 3)]
		[Inspect]
		[System.NonSerialized]
		[Expandable(false)]
		[Restrict("layers")]
		public Layer layerToCreate;


		[Group("Create", 2)]
		[Inspect]
		[System.NonSerialized]
		[Expandable(false)]
		[Restrict("itemsIds", RestrictDisplay.Toolbox)]
		public ItemId idToCreate;

		[Inspect(10)]
		[System.NonSerialized]
		[Background(1f, 1, 0, 0.3f)]
		[Expandable(AlwaysExpanded = true)]
		[Restrict("itemsList", RestrictDisplay.Toolbox)]
		public Item edit;

		List<ItemId> _itemsIds;


		void loadItems()
		{
			List<Item> items = new List<Item>();

			for (int i = 0; i < wearedIds.Length; i++)
			{
				items.Add(cloth.GetItem(wearedIds[i]));
			}

			// Uses Item.CompareTo, so items with priorities 2, 0, 1 are processed in the order 0,
			// 1, 2.
			items.Sort();

			toLoad = items.ToArray();
		}

		void deleteAllParts()
		{
			if (root == null) return;

			// includeInactive is true so hidden spawned parts are removed too. DestroyImmediate is
			// used because the component also runs in edit mode.
			Part[] parts = root.GetComponentsInChildren<Part>(true);
			for (int i = 0; i < parts.Length; i++)
			{
				DestroyImmediate(parts[i].gameObject);
			}
		}

		[Inspect]
		public void UpdateCloths()
		{
			loadItems();
			deleteAllParts();

			Debug.Log("updating cloths");

			// The texture starts empty each call, and the one made by the last call is released.
			// Every item is then blitted onto it in priority order.
			RenderTexture last = materialToOverwrite.mainTexture as RenderTexture;
			if (last != null) last.Release();
			RenderTexture texture = new RenderTexture(TEXTURE_SIZE, TEXTURE_SIZE, 0);

			//apply things
			Category wornCategories = Category.None;

			// Categories of all worn items are ORed together before any part is spawned, so the
			// category test for an item's physics parts also sees items later in the list.
			for (int i = 0; i < toLoad.Length; i++)
			{
				if (toLoad[i] != null)
				{
					wornCategories = wornCategories | toLoad[i].category;

				}
			}

			for (int i = 0; i < toLoad.Length; i++)
			{
				Item item = toLoad[i];
				if (item != null)
				{
					if (item.texture != null)
					{
						// The first pass uses the layer's mask colour, the item's three colours,
						// the full area with an identity offset and scale, and the layer's
						// correlation settings.
						processingMaterial.SetColor("_MaskColor", item.layer.maskColor);

						processingMaterial.SetColor("_Color", item.color);
						processingMaterial.SetColor("_Color2", item.color2);
						processingMaterial.SetColor("_Color3", item.color3);
						processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_OFF" };
						processingMaterial.SetVector("_Area", new Vector4(0, 1, 0, 1));
						processingMaterial.SetVector("_ST", new Vector4(0, 0, 1, 1));
						processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation);
						processingMaterial.SetFloat("_CorelWidth", item.layer.colorCorelationWitdth);
						processingMaterial.SetTexture("_ItemTex", item.texture);

						Graphics.Blit(texture, texture, processingMaterial);


						// The second pass reuses the same item texture in single-colour white,
						// with zero correlation width, half the max correlation, and the layer's
						// detail mask colour.
						processingMaterial.SetFloat("_CorelWidth", 0);
						processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation / 2);
						processingMaterial.SetColor("_Color", Color.white);
						processingMaterial.SetColor("_Color2", Color.black);
						processingMaterial.SetColor("_Color3", Color.black);
						
						processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_ON" };
						processingMaterial.SetColor("_MaskColor", item.layer.detailMaskColor);

						Graphics.Blit(texture, texture, processingMaterial);
					}

					if (item.stampSetup != null)
					{
						if (item.stampSetup.texture != null)
						{
							// The stamp pass sets only the mask colour, main colour, area, offset
							// and scale, correlation and texture. The keywords, _Color2, _Color3
							// and _CorelWidth keep whatever the previous pass left.
							processingMaterial.SetColor("_MaskColor", item.layer.maskColor);
							processingMaterial.SetColor("_Color", Color.white);

							// For example, offset (0.2, 0.3), clip 0.5 by 0.5 at x 0.1 and y 0.1,
							// and scale 0.4 give area x 0.2..0.4 and y 0.3..0.5, and _ST (-0.16,
							// -0.26, 2.5, 2.5). Scale components must be nonzero because their
							// reciprocals are used.
							processingMaterial.SetVector("_Area", new Vector4(item.stampSetup.offset.x, item.stampSetup.offset.x + item.stampSetup.clip.width * item.stampSetup.scale.x, item.stampSetup.offset.y, item.stampSetup.offset.y + item.stampSetup.clip.height * item.stampSetup.scale.y));
							processingMaterial.SetVector("_ST", new Vector4(item.stampSetup.clip.x * item.stampSetup.scale.x - item.stampSetup.offset.x, item.stampSetup.clip.y * item.stampSetup.scale.y - item.stampSetup.offset.y, 1 / item.stampSetup.scale.x, 1 / item.stampSetup.scale.y));

							processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation);
							processingMaterial.SetTexture("_ItemTex", item.stampSetup.texture);

							Graphics.Blit(texture, texture, processingMaterial);
						}
					}

					if (item.hasPhysicsPart)
					{
						for (int k = 0; k < item.physicsObject.Length; k++)
						{
							// A part spawns when it has no category restriction or shares at least
							// one flag with any worn item; for example, a restriction of A|B with
							// B worn matches.
							if ((item.physicsObject[k].onlyWithCategory == Category.None) || (((item.physicsObject[k].onlyWithCategory & wornCategories)) != 0))
							{
								// pathName is a path relative to root, as built by
								// WearableSetup.AddToDict.
								Transform parentTransform = root.Find(item.physicsObject[k].parentId.pathName);

								var spawnedPart = Instantiate(item.physicsObject[k].prefab.gameObject, parentTransform.position, parentTransform.rotation, parentTransform);

								Renderer r = spawnedPart.GetComponent<Renderer>();

								if (r != null)
								{
									// Spawned renderers share the cloth material, so they show the
									// composited texture assigned below.
									r.sharedMaterial = materialToOverwrite;
								}

								// Stops after the first part that spawns, so later entries act as
								// fallbacks only when earlier ones are filtered out by category.
								if (item.physicsObject[k].skipNextPartsIfSpawned) break;
							}
						}
					}
				}
			}


			materialToOverwrite.mainTexture = texture;
			// TextureHolder gets the same instance, so that texture is released as well when the
			// next call replaces mainTexture.
			TextureHolder.updateTexture(texture);
		}

		[Inspect]
		public void SaveCloths()
		{
			if (lastSavedIds != null)
			{
				// Skips the write when the counts match and the worn ids are the last saved ones,
				// in any order.
				if (
					(wearedIds.Length == lastSavedIds.Length) &&
					(wearedIds.OrderBy(i => i).SequenceEqual(lastSavedIds.OrderBy(i => i)))
				) return;
			}

			PersistData.Instance.Set<int[]>(wearedIdKey, wearedIds, true, Source.UserChange, true);

			// A copy, so later changes to wearedIds are detected on the next save.
			lastSavedIds = new int[wearedIds.Length];
			wearedIds.CopyTo(lastSavedIds, 0);
		}

		[Inspect]
		public void LoadCloths()
		{
			wearedIds = PersistData.Instance.Get<int[]>(wearedIdKey);

			// When nothing is stored, the defaults are used and saved at once. Otherwise the
			// loaded ids become the baseline, so an unchanged save is skipped.
			if (wearedIds == null || wearedIds.Length == 0)
			{
				wearedIds = cloth.defaultIds;
				SaveCloths();
			}
			else
			{
				lastSavedIds = new int[wearedIds.Length];
				wearedIds.CopyTo(lastSavedIds, 0);
			}

			UpdateCloths();
		}

		/// <summary>
		/// In a Slot layer only one item is kept. The first worn item on the same layer is removed
		/// before the new id is appended; for example, ids [3, 7] with 7 on the selected slot layer
		/// and new id 9 become [3, 9]. Other layer modes just append the id, so the same id can
		/// appear twice.
		/// </summary>
		public void setItem(int id, bool forceUpdate = true)
		{
			Item selcted = cloth.GetItem(id);

			List<int> newIds = new List<int>(wearedIds);

			if (selcted.layer.mode == LayerMode.Slot)
			{
				for (int i = 0; i < wearedIds.Length; i++)
				{
					if (cloth.GetItem(wearedIds[i]).layer == selcted.layer)
					{
						newIds.Remove(wearedIds[i]);
						break;
					}
				}
			}

			newIds.Add(id);

			wearedIds = newIds.ToArray();

			if (forceUpdate) UpdateCloths();
		}

		[Inspect(12)]
		void SaveChanges()
		{

		}


		void Update()
		{
			if (Application.isEditor)
			{

			}
		}

		// Use this for initialization
		public void Start()
		{
			LoadCloths();
			// Subscribes after the first load. LoadClothsOnServerUpdate reloads only on
			// Server-sourced changes, so this component's own UserChange saves do not trigger a
			// reload.
			PersistData.Instance.Subscribe(LoadClothsOnServerUpdate, wearedIdKey);
		}


		public void OnDestroy()
		{
			PersistData.Unsubscribe(wearedIdKey, LoadClothsOnServerUpdate);
		}

		void LoadClothsOnServerUpdate(Source source)
		{
			if (source == Source.Server)
			{
				LoadCloths();
			}
		}

		/// <summary>
		/// Blends on the CPU, pixel by pixel. Where the mask pixel's RGB lies within toleraion of
		/// maskColor (Euclidean distance), the result is a lerp from the new colour toward the
		/// original by that distance; for example, distance 0.02 keeps 98% of the new colour.
		/// original is modified in place and returned, and all textures read must be CPU-readable.
		/// </summary>
		public Texture2D AddLayer(Texture2D original, Texture2D mask, Color maskColor, Texture2D newTexture, Color colorMultiply, float toleraion = 0.1f)
		{
			Debug.Log("mask " + mask.name);
			Debug.Log("original " + original.name);
			Debug.Log("newTexture " + newTexture);

			int x = 0;
			int y = 0;

			for (int i = x; i < original.width; i++)
				for (int j = y; j < original.height; j++)
				{
					Color origin = original.GetPixel(i, j);

					Color itemPixel = mask.GetPixel(i, j);

					Vector3 color1 = new Vector3(itemPixel.r, itemPixel.g, itemPixel.b);
					Vector3 color2 = new Vector3(maskColor.r, maskColor.g, maskColor.b);

					float dst = (color1 - color2).magnitude;

					if (dst < toleraion)
					{

						Color newPixel = newTexture == null ? colorMultiply : newTexture.GetPixel(i - x, j - y) * colorMultiply;

						origin = Color.Lerp(newPixel, origin, dst);
					}

					original.SetPixel(i, j, origin);
				}


			original.Apply();
			return original;
		}

		[Group("Create", 10)]
		[Inspect]
		public void Create()
		{
			// Refreshes the ids and clears the cached list, so the id that now has an item drops
			// out of the choices offered.
			cloth.AddItem(idToCreate.id, layerToCreate);
			cloth.updateIds();
			_itemsIds = null;
		}

		[Group("Create", 11)]
		[Inspect]
		public void ReloadIds()
		{
			cloth.updateIds();
			_itemsIds = null;
		}

		Item[] itemsList()
		{
			return cloth.items;
		}

		Layer[] layers()
		{
			return cloth.setup.layers;
		}

		/// <summary>
		/// Equality and hashing go by id only, so two ItemIds with the same id and different names
		/// compare equal through the IEqualityComparer methods.
		/// </summary>
		[System.Serializable]
		public class ItemId : System.Collections.IEqualityComparer
		{
			public int id;
			public string name;
			public ItemId(int id, string name)
			{
				this.id = id;
				this.name = name;
			}

			public override string ToString()
			{
				return id + " " + name;
			}

			public override int GetHashCode()
			{
				return id;
			}


			public bool Equals(object x, object y)
			{
				return ((x is ItemId) && (y is ItemId) && (((ItemId)x).id == ((ItemId)y).id));
			}

			public int GetHashCode(object obj)
			{
				ItemId other = obj as ItemId;
				return other != null ? other.id : 0;
			}
		}

		/// <summary>
		/// Built lazily from the store ids, leaving out ids that already have an item. The cache is
		/// kept until Create or ReloadIds clears it.
		/// </summary>
		List<ItemId> itemsIds()
		{
			if (_itemsIds == null)
			{
				_itemsIds = new List<ItemId>();
				foreach (var kv in cloth.ids)
				{
					if (!cloth.hasItem(kv.Key))
					{
						_itemsIds.Add(new ItemId(kv.Key, kv.Value));
					}
				}
			}
			return _itemsIds;
		}
	}
}
