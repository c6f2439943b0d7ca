using UnityEngine;

public class BPMDetector : MonoBehaviour
{

    /// <summary>
    /// BPM audio source.
    /// </summary>
    public AudioSource music;

    /// <summary>
    /// Debug object.
    /// </summary>
    public GameObject debugObject;

    /// <summary>
    /// Delay of beat.
    /// </summary>
    public float beatDelay;

    /// <summary>
    /// Beats per minute.
    /// </summary>
    public float bpm = 120;

    /// <summary>
    /// Smoothing.
    /// </summary>
    public float smoothing = 0.5f;

    /// <summary>
    /// Beat in tact.
    /// </summary>
    public int beatInTact = 4;

    /// <summary>
    /// Beats.
    /// </summary>
    int beatCount;

    /// <summary>
    /// Beat.
    /// </summary>
    bool isHalf;

    /// <summary>
    /// Last beat frame.
    /// </summary>
    int lastBeatAtFrame;

    /// <summary>
    /// Startup.
    /// </summary>
    private void Start() { }

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {
        if (music == null)
        {
            enabled = false;
            return;
        }

        if (music.isPlaying)
        {
            // One half beat lasts 30 / bpm seconds; at 120 bpm that is 0.25 s, so at time 1.0 with
            // no delay the count is 4.
            int beatCountCheck = Mathf.RoundToInt((music.time - beatDelay) / (30 / bpm));

            // A beat is taken only within two frame durations of a half beat, and the count check
            // stops the same beat firing twice.
            if (Mathf.Abs((music.time - beatDelay) % (30 / bpm)) < 2f * Time.deltaTime)
                if (beatCountCheck != beatCount)
                {
                    beatCount = beatCountCheck;
                    lastBeatAtFrame = Time.frameCount;

                    // Even counts are half beats and send 0; odd counts send 1 to beatInTact, e.g.
                    // count 5 with 4 beats sends 3.
                    int beatInt = (beatCount / 2) % beatInTact + 1;
                    isHalf = beatCount % 2 == 0;

                    Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.beat(isHalf ? 0 : beatInt);
                }
        }
    }
}
