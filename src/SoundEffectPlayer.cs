/*
 * Plays keyed effects from a SoundEffectList, each on its own AudioSource created in Start, which
 * must run before play. play finds the entry and skips it within minPause of its last play. It
 * then picks a random clip if several exist and sets volume and pitch. Unsynced entries start at
 * once; synced ones wait in a set until beat releases them.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectPlayer : Singleton<SoundEffectPlayer>
{
    public enum Effect
    {
        footStep,
        handStep,
        breath,
        bonus,
        debug
    }

    [Serializable]
    public class EffectDictionary : UDictionary<Effect, SoundEffectSetup> { }

    public SoundEffectList setup;

    /// <summary>
    /// For debug to inspector.
    /// </summary>
    public string debugKey;

    /// <summary>
    /// Debug in editor sounds from setup.
    /// </summary>
    [Inspect]
    public void DebugTest()
    {
        play(debugKey);
    }

    /// <summary>
    /// Waiting sources.
    /// </summary>
    public HashSet<SoundEffectSetup> waiting = new HashSet<SoundEffectSetup>();

    /// <summary>
    /// Handles bpm beat.
    /// </summary>
    /// <param name="beat"></param>
    public void beat(int beat)
    {
        // A copy is iterated because matched entries are removed from waiting inside the loop.
        SoundEffectSetup[] pending = new SoundEffectSetup[waiting.Count];
        waiting.CopyTo(pending);

        foreach (SoundEffectSetup setup in pending)
        {
            // Beat 0 marks a half beat in BPMDetector. anyBeat entries need a nonzero beat,
            // halfBeat entries take any call, and specificBeat entries need their own number.
            if ((setup.sync == SyncType.anyBeat && beat != 0) || (setup.sync == SyncType.halfBeat) || (setup.sync == SyncType.specificBeat && setup.syncOnBeat == beat))
            {
                setup.source.Play();
                // Stamping lastPlay when the sound starts, not when it was queued, makes minPause
                // count from the real start.
                setup.lastPlay = Time.timeSinceLevelLoad;
                waiting.Remove(setup);
            }
        }
    }

    private void Start()
    {
        // Zeroes each lastPlay so that the minPause check starts fresh.
        setup.Reset();

        foreach (SoundEffectSetup sfx in setup.list)
        {
            sfx.source = gameObject.AddComponent<AudioSource>();
            sfx.source.outputAudioMixerGroup = setup.effectMixerGroup;
        }
    }



    /// <summary>
    /// Play sound with type and strength
    /// </summary>
    /// <param name="type"></param>
    /// <param name="strength"></param>
    public void play(Effect type, float strength)
    {
        play(type.ToString(), strength);
    }

    /// <summary>
    /// Play sound with key
    /// </summary>
    /// <param name="key"></param>
    public void play(string key)
    {
        play(key, 1);
    }

    /// <summary>
    /// Play sound with key and strength
    /// </summary>
    /// <param name="key"></param>
    /// <param name="strength"></param>
    public void play(string key, float strength)
    {
        SoundEffectSetup item = null;

        for (int i = 0; i < setup.list.Length; i++)
        {
            // The first entry with a matching key wins.
            if (setup.list[i].key.Equals(key))
            {
                item = setup.list[i];
                break;
            }
        }

        if (item == null)
        {
            BelderaLogger.CLogger.LogFormat<SoundEffectPlayer>("Effect with key {0} not found.", key);
            return;
        }

        // With minPause 0.2 and lastPlay 3.0, calls up to 3.2 s after level load are dropped, not
        // queued.
        if (item.lastPlay + item.minPause < Time.timeSinceLevelLoad)
        {
            if (item.multipleClips.Length > 0)
            {
                item.source.clip = item.multipleClips[UnityEngine.Random.Range(0, item.multipleClips.Length)];
            }

            // For example, volumeOffset 0.2, strengthScale 0.5 and strength 1 give a volume of
            // 0.7.
            item.source.volume = item.volumeOffset + strength * item.strengthScale;
            item.source.pitch = item.pitch;

            if (item.sync == SyncType.none)
            {
                item.source.Play();
                item.lastPlay = Time.timeSinceLevelLoad;
            }
            else
            {
                // Adding an entry that is already waiting changes nothing in the set. Repeated
                // calls before a beat therefore queue one play, with the clip, volume and pitch
                // from the latest call.
                waiting.Add(item);
            }
        }
    }
}
