/*
 * Serializable settings for one segment: a store category kept by its id, a camera position index
 * and a vertical anchor value. The category property resolves the id through the store manager's
 * dictionary and returns null when the id is absent.
 */
using UnityEngine;
using System.Collections;
using AdvancedInspector;
using System.Collections.Generic;
using Levels;
using System;

[Serializable]
public class ClothSegment
{
    [SerializeField, HideInInspector]
    public int categoryId;
    public int cameraPositionId;
    public float anchorY;
    private static List<Store.Category> cachedCategories;

    [Restrict("cats"), Inspect, Expandable(false)]
    public Store.Category category
    {
        get { return Store.StoreManager.Instance.categories.ContainsKey(categoryId) ? Store.StoreManager.Instance.categories[categoryId] : null; }
        set { categoryId = value.id; }
    }

    private System.Collections.IList cats()
    {
        // The shared choice list is rebuilt only when its size differs from the store's category
        // count.
        if (cachedCategories == null || cachedCategories.Count != Store.StoreManager.Instance.categories.Count)
        {
            cachedCategories = new List<Store.Category>(System.Linq.Enumerable.Select(Store.StoreManager.Instance.categories, (kvp) => { return kvp.Value; }));
        }
        return cachedCategories;
    }
}
