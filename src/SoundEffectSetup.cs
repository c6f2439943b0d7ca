using UnityEngine;
using System;

[Serializable]
public class SoundEffectSetup
{

    /// <summary>
    /// Key.
    /// </summary>
    public string key;

    /// <summary>
    /// Audio source.
    /// </summary>
    [HideInInspector]
    public AudioSource source;

    /// <summary>
    /// When new item is added then value cannont be edited.
    /// </summary>
    [SerializeField]
    public AudioClip[] multipleClips = new AudioClip[0];

    /// <summary>
    /// How loud.
    /// </summary>
    public float volumeOffset;

    /// <summary>
    /// How much is affected with strength.
    /// </summary>
    public float strengthScale;

    /// <summary>
    /// Pitch.
    /// </summary>
    public float pitch;

    /// <summary>
    /// Minimum pause.
    /// </summary>
    public float minPause;

    /// <summary>
    /// Synchronization with BPM.
    /// </summary>
    public SyncType sync;

    /// <summary>
    /// Last play for speed control.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public float lastPlay;

    /// <summary>
    /// BPM by beat.
    /// </summary>
    [AdvancedInspector.Inspect("isOnSpecificBeat")]
    public int syncOnBeat;

    /// <summary>
    /// On beat condition.
    /// </summary>
    /// <returns></returns>
    bool isOnSpecificBeat()
    {
        // Used by the inspector attribute on syncOnBeat to show it only for specificBeat sync.
        return sync == SyncType.specificBeat;
    }

    /// <summary>
    /// To string.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Also marks entries whose key is not yet set in the inspector.
        return key == null ? "SET KEY!" : key;
    }
}
