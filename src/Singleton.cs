using UnityEngine;

/// <summary>
/// Marks a singleton that belongs to its scene and goes with it.
/// </summary>
public class DestroyOnLoad
{
}

/// <summary>
/// Marks a singleton that survives scene loads.
/// </summary>
public class DontDestroyOnLoad
{
}

/// <summary>
/// One object per T: the scene's object, found on first use, or made on a new GameObject.
/// Singleton&lt;T, TMode&gt; reads the same instance, so both forms give the same object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// True when the object is there, without making one.
    /// </summary>
    public static bool Exists
    {
        get
        {
            return instance != null || FindObjectOfType<T>() != null;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            // The first object still lives (kept from an earlier scene, whichever form T is
            // declared with): the new copy goes at once, before it starts.
            DestroyImmediate(gameObject);
            return;
        }
        if (typeof(Singleton<T, DontDestroyOnLoad>).IsAssignableFrom(GetType()))
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

public class Singleton<T, TMode> : Singleton<T> where T : MonoBehaviour
{
}
