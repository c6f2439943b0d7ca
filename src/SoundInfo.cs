using UnityEngine;

public class SoundInfo : MonoBehaviour
{

    /// <summary>
    /// Source.
    /// </summary>
    public AudioListener source;

    /// <summary>
    /// Volume.
    /// </summary>
    public float volume;

    /// <summary>
    /// Bar.
    /// </summary>
    public Transform bar;

    /// <summary>
    /// Startup.
    /// </summary>
    private void Start() { }

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {
        volume = getVolume();

        if (bar != null)
        {
        }
    }

    /// <summary>
    /// Gets volume.
    /// </summary>
    /// <returns></returns>
    static float getVolume()
    {
        // Reads 256 samples of channel 0 of the mixed listener output and keeps the largest one.
        float[] data = new float[256];
        AudioListener.GetOutputData(data, 0);
        float maxValue = 0;

        foreach (float value in data)
        {
            if (value > maxValue)
            {
                maxValue = value;
            }
        }

        // The result is the logarithm of Epsilon in base maxValue, not of the sample value.
        return Mathf.Log(Mathf.Epsilon, maxValue);
    }
}
