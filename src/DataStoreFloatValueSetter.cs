/*
 * Pushes a named float from the data store into onValueChanged on Start, on each OnEnable, and
 * whenever the store reports that key updated.
 */
using BelderaDataStore;
using System;
using UnityEngine;
using UnityEngine.Events;

public class DataStoreFloatValueSetter : MonoBehaviour
{
    [Serializable]
	public class StoreFloatEvent : UnityEvent<float> {}

    public string value;

    /// <summary>
    /// Holds the handle returned by the registration so that OnDestroy can remove the same
    /// listener.
    /// </summary>
    private UpdateAction onChanged;

    [SerializeField]
    public StoreFloatEvent onValueChanged = new StoreFloatEvent();

    public void Start()
    {
        onChanged = DataStore.AddListenerUpdated(UpdateValue, value);
        UpdateValue();
    }

    public void OnDestroy()
    {
        DataStore.RemoveListenerUpdated(onChanged);
    }

    public void OnEnable()
    {
        UpdateValue();
    }

    public void UpdateValue()
    {
        BelderaLogger.CLogger.LogFormat("#DataStore# receiving callback for value {0}", value);
        float val = DataStore.Instance.GetFloat(value);
        onValueChanged.Invoke(val);
    }

}
