using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class SoundEffectButton : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Key to play.
    /// </summary>
    public string soundKey;

    /// <summary>
    /// Strength of sound effect in float.
    /// </summary>
    public float strength = 1;

    /// <summary>
    /// Sound key for disabled state.
    /// </summary>
    public string soundKeyDisabled;

    /// <summary>
    /// Strength of sound effect in float for disabled state.
    /// </summary>
    public float strengthDisabled = 1;

    private Button btn;
    private bool initialised = false;

    /// <summary>
    /// On enable.
    /// </summary>
    public void OnEnable()
    {
        // The click listener is added once only, so disabling and re-enabling does not register
        // Play twice.
        if (!initialised)
        {
            btn = GetComponent<Button>();

            btn.onClick.AddListener(Play);

            initialised = true;
        }
    }

    /// <summary>
    /// Play.
    /// </summary>
    public void Play()
    {
        Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(soundKey, strength);
    }

    /// <summary>
    /// Pointer down.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // A disabled Button sends no click, so the disabled sound is played on pointer down
        // instead.
        if (btn != null && !btn.IsInteractable() && !string.IsNullOrEmpty(soundKeyDisabled))
        {
            Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(soundKeyDisabled, strengthDisabled);
        }
    }
}
