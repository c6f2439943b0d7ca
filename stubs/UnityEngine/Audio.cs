// Stand-in for the engine's audio: AudioClip (a blank placeholder unless samples are set),
// AudioSource (keeps clip, loop, volume, pitch; its time advances by real time times pitch while
// it plays; a blank clip has no length, so it ends at once unless it loops),
// AudioListener.GetOutputData (the mix of the playing sources' samples) and UnityEngine.Audio's
// AudioMixerGroup. Nothing reaches a sound device; each Play is logged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data = new float[0];
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public int samples { get { return data.Length / channels; } }
        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }

        internal float Sample(int index, int channel)
        {
            return samples == 0 || index < 0 || index >= samples ? 0f : data[index * channels + Math.Min(channel, channels - 1)];
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        static AudioSource() { Engine.AfterLateUpdate += AdvanceAll; }

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing;

        public AudioSource() { sources.Add(this); }

        public bool isPlaying { get { return playing && isActiveAndEnabled; } }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "audio: {0} plays {1} at {2:0.##} vol {3:0.##} pitch {4:0.##}", name, clip == null ? "nothing" : clip.name, time, volume, pitch));
        }

        public void Stop() { playing = false; time = 0f; }

        void OnDisable() { playing = false; }

        static void AdvanceAll()
        {
            sources.RemoveAll(s => !s);
            foreach (var s in sources.Where(s => s.isPlaying))
            {
                s.time += Time.unscaledDeltaTime * s.pitch;
                float len = s.clip == null ? 0f : s.clip.length;
                if (s.time >= len && !s.loop) s.Stop();
                else if (len > 0f && s.time >= len) s.time %= len;
            }
        }

        internal static IEnumerable<AudioSource> Playing() { return sources.Where(s => s && s.isPlaying && s.clip != null); }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>The last samples.Length samples of the mix: every playing source's clip at its time, times its volume.</summary>
        public static void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            foreach (var s in AudioSource.Playing())
            {
                int end = (int)(s.time * s.clip.frequency);
                for (int i = 0; i < samples.Length; i++)
                    samples[i] += s.clip.Sample(end - samples.Length + i, channel) * s.volume;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
