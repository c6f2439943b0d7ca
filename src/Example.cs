using UnityEngine;

public class Example : MonoBehaviour
{

    /// <summary>
    /// Startup.
    /// </summary>
    void Start()
    {
        // An AudioProcessor must be in the scene, or the listener calls below fail.
        AudioProcessor processor = FindObjectOfType<AudioProcessor>();
        processor.onBeat.AddListener(onOnbeatDetected);
        processor.onSpectrum.AddListener(onSpectrum);
    }

    //this event will be called every time a beat is detected.
    //Change the threshold parameter in the inspector
    //to adjust the sensitivity
    void onOnbeatDetected()
    {
        Debug.Log("Beat!!!");
    }

    //This event will be called every frame while music is playing
    void onSpectrum(float[] spectrum)
    {
        //The spectrum is logarithmically averaged
        //to 12 bands

        for (var i = 0; i < spectrum.Length; ++i)
        {
            // Each band is drawn as a vertical line at x = band index with height equal to its
            // value.
            var start = new Vector3(i, 0, 0);
            var end = new Vector3(i, spectrum[i], 0);
            Debug.DrawLine(start, end);
        }
    }
}
