using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
/// Preload is a simple object preloader.
/// Generic ensure Type safety of preloaded object.
public class Preload<T> : List<T> where T : class {
    /// <summary> Iterator for for iteration through loaded objects. </summary>
    private int iterator;

    /// <summary> Gets one object from array and moves iterator to next element which gets returned next time. </summary>
    /// <returns> Preloaded object if loaded. If objects are not loaded, return default value of wrapped object. </returns>
    public T get() {
        if (Count == 0) {
            Debug.LogError("Preload doesn't contain any preloaded object!");
            return default(T);
        }
        // Cycles through the items round-robin, wrapping to the first after the last. Example:
        // with 3 items, calls return indices 0,1,2,0.
        iterator = iterator + 1 > Count ? 1 : ++iterator;

        return this[iterator - 1];
    }
}
