using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Sound effects setup", menuName = "Beldera/Sound effects setup")]
public class SoundEffectList : ScriptableObject
{
    /// <summary>
    /// Sound group.
    /// </summary>
    public AudioMixerGroup effectMixerGroup;

    /// <summary>
    /// List of items.
    /// </summary>
    [SerializeField]
    public SoundEffectSetup[] list;

    /// <summary>
    /// Reset to 0.
    /// </summary>
    public void Reset()
    {
        // lastPlay is not serialized, so it is cleared at startup to let every effect play
        // straight away.
        for (int i = 0; i < list.Length; i++)
        {
            list[i].lastPlay = 0;
        }
    }
}
