// Stand-in for the beat-detection asset's AudioProcessor: each frame it takes the listener's output
// samples, sends their spectrum in 12 log-spaced bands (onSpectrum) while anything sounds, and
// raises onBeat when the frame's energy jumps above threshold times the average of the last second.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AudioProcessor : MonoBehaviour
{
    [Serializable] public class OnBeatEventHandler : UnityEvent { }
    [Serializable] public class OnSpectrumEventHandler : UnityEvent<float[]> { }

    public float threshold = 1.5f;
    public float minBeatGap = 0.25f;
    public OnBeatEventHandler onBeat = new OnBeatEventHandler();
    public OnSpectrumEventHandler onSpectrum = new OnSpectrumEventHandler();

    readonly float[] samples = new float[1024];
    readonly Queue<float> history = new Queue<float>();
    float lastBeat = float.MinValue;

    void Update()
    {
        AudioListener.GetOutputData(samples, 0);
        float energy = samples.Sum(s => s * s) / samples.Length;
        float average = history.Count == 0 ? 0f : history.Average();
        history.Enqueue(energy);
        if (history.Count > 60) history.Dequeue();
        if (energy <= 0f) return;

        if (energy > threshold * average && Time.unscaledTime - lastBeat >= minBeatGap)
        {
            lastBeat = Time.unscaledTime;
            onBeat.Invoke();
        }
        onSpectrum.Invoke(Bands(44100));
    }

    /// <summary>Magnitude at 12 log-spaced frequencies from 60 Hz to 16 kHz (Goertzel).</summary>
    float[] Bands(int rate)
    {
        var bands = new float[12];
        for (int b = 0; b < bands.Length; b++)
        {
            double f = 60 * Math.Pow(16000.0 / 60, b / 11.0), k = 2 * Math.Cos(2 * Math.PI * f / rate), s1 = 0, s2 = 0;
            foreach (float x in samples) { double s0 = x + k * s1 - s2; s2 = s1; s1 = s0; }
            bands[b] = (float)(Math.Sqrt(Math.Max(0, s1 * s1 + s2 * s2 - k * s1 * s2)) / samples.Length);
        }
        return bands;
    }
}
