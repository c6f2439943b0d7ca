using UnityEngine;

public class SoundEffectHandler : MonoBehaviour
{

    //animator if key is driven by var
    Animator animator;

    /// <summary>
    /// If dependent on renderer then if renderer is not rendering then no sound is played.
    /// </summary>
    public bool muteWhenNotRendering;

    /// <summary>
    /// Renderer dependency.
    /// </summary>
    public Renderer rendererReference;

    /// <summary>
    /// On enable.
    /// </summary>
    private void OnEnable()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Play.
    /// </summary>
    /// <param name="effect"></param>
    public void Play(string effect)
    {
        if (rendererReference != null && !rendererReference.isVisible && muteWhenNotRendering)
        {
            return;
        }

        // Format is "key" or "key;strength", where strength is either a number or the name of an
        // Animator float parameter.
        string[] parts = effect.Split(';');

        if (parts.Length == 1)
        {
            // With no separator the whole string is the key, at strength 1.
            Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(effect, 1);
        }
        else
        {
            float strength;

            if (float.TryParse(parts[1], out strength))
            {
                Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(parts[0], strength);
            }
            else
            {
                // A non numeric strength needs an Animator to read the parameter.
                if (animator == null)
                {
                    BelderaLogger.CLogger.LogWarningFormat("#sounds# Attach sound effect handler to object with Animator for volume driven by parameter.");
                    return;
                }
                Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(parts[0], animator.GetFloat(parts[1]));
            }
        }
    }

    /// <summary>
    /// Play.
    /// </summary>
    /// <param name="effect"></param>
    public void Play(string effect, float strength)
    {
        // Same visibility rule as the string form above.
        if (rendererReference != null && !rendererReference.isVisible && muteWhenNotRendering)
        {
            return;
        }

        Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(effect, strength);
    }
}
