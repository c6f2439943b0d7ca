using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of prefab instances kept under this object: get() hands out an inactive instance again,
/// or makes a new one when all are in use. An instance returns to the pool when it is deactivated.
/// </summary>
public class InstanceManager<T> : MonoBehaviour where T : Component
{
    public T prefab;
    private readonly List<T> instances = new List<T>();

    public T get()
    {
        for (int i = 0; i < instances.Count; i++)
        {
            if (instances[i] != null && !instances[i].gameObject.activeSelf)
            {
                return instances[i];
            }
        }
        T instance = Instantiate(prefab, transform);
        instances.Add(instance);
        return instance;
    }
}
