/*
 * Saves slider changes to a data store float at most once per saveRate seconds of unscaled time,
 * and loads the stored value into the slider on each enable.
 */
using BelderaDataStore;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class DataStoreSliderConnector : MonoBehaviour
{
    /// <summary>  
    /// Secs to save data.
    /// </summary>
    [Tooltip("Secs to save data")]
    public float saveRate = 0.3f;

    /// <summary>
    /// Value to be connected to.
    /// </summary>
    public string value;

    private float lastSave;

    private Slider slider;

    private float newValue;
    /// <summary>
    /// This is true while a delayed save is pending, so only one Invoke is queued at a time.
    /// </summary>
    private bool invoked;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// On enable bind to slider and update value.
    /// </summary>
    void OnEnable()
    {
        slider = GetComponent<Slider>();

        UpdateValue();
    }

    public void SetValue(float value)
    {
        SetValue(value, false);
    }

    /// <summary>
    /// Unless forced, a call made within saveRate of the last save is parked in newValue and saved
    /// later, so the last value wins. With saveRate 0.3 and a save at t=1.0, calls at 1.1 and 1.2
    /// store the 1.2 value once, at 1.4.
    /// </summary>
    public void SetValue(float value, bool force = false)
    {
        if (lastSave + saveRate > Time.unscaledTime && !force)
        {
            newValue = value;

            if (!invoked)
            {
                invoked = true;
                Invoke("SetValueDelayled", saveRate);
            }
        }
        else
        {
            lastSave = Time.unscaledTime;
            DataStore.Instance.SetFloat(this.value, value);
        }
    }

    void SetValueDelayled()
    {
        invoked = false;
        lastSave = Time.unscaledTime;
        DataStore.Instance.SetFloat(value, newValue);
    }

    public void UpdateValue()
    {
        if(slider != null)
        {
            slider.value = DataStore.Instance.GetFloat(value);
        }
    }
}
