using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using ValueAnimator;

[RequireComponent(typeof(ValAnimator))]
public class BlendingMusic : MonoBehaviour
{

    /// <summary>
    /// Setup file.
    /// </summary>
    public BlendingMusicList setup;

    /// <summary>
    /// Id to restart to on scene reset.
    /// </summary>
    public int onResetId;

    /// <summary>
    /// Duration of music switch.
    /// </summary>
    public float blendDuration;

    /// <summary>
    /// Duration of pitch change.
    /// </summary>
    public float pitchChangeDuration;

    /// <summary>
    /// Duration of music to quiet of with destruction.
    /// </summary>
    public float destroyFadeOutDuration;

    /// <summary>
    /// Destroy music when a scene with another name is loaded.
    /// </summary>
    public bool useOnlyOnScenesWithSameName = true;

    /// <summary>
    /// Reset music to first on every scene load.
    /// </summary>
    public bool resetOnSceneReload = true;

    /// <summary>
    /// If audio mixer busses will be used this variable will contain mixer group
    /// to identify volume.
    /// </summary>
    public AudioMixerGroup mixerGroup;

    /// <summary>
    /// First audio file used on start.
    /// </summary>
    public AudioClip firstAudioClip;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static BlendingMusic instance;

    /// <summary>
    /// Index of currently active source.
    /// </summary>
    private int sourceSwitch = 0;

    /// <summary>
    /// Used for playing audio.
    /// </summary>
    AudioSource[] sources;

    /// <summary>
    /// Var for setting current playing id.
    /// </summary>
    private int playingId;

    /// <summary>
    /// Holds currently loaded scene name.
    /// </summary>
    private string loadedSceneName;

    /// <summary>
    /// Animator used for fadeout and fadein.
    /// </summary>
    private ValAnimator animator;

    /// <summary>
    /// Singleton instance. NULL if not active.
    /// </summary>
    public static BlendingMusic Instance { get { return instance; } }

    /// <summary>
    /// Awaking instance.
    /// </summary>
    public void Awake()
    {

        // A second copy, such as one placed in a reloaded scene, removes itself so the music
        // already playing carries on without a restart; one in a scene with another name stays,
        // as the playing one fades out with that scene.
        if (instance != null && instance != this && (!instance.useOnlyOnScenesWithSameName || instance.loadedSceneName.Equals(gameObject.scene.name)))
        {
            DestroyImmediate(gameObject);
            return;
        }

        // The object survives scene loads, which is why scene changes are watched through the
        // activeSceneChanged event below.
        DontDestroyOnLoad(gameObject);

        SceneManager.activeSceneChanged += CheckSceneName;

        instance = this;

        animator = GetComponent<ValAnimator>();

        // Two looping sources alternate roles: one plays while the other fades in the next track.
        sources = new AudioSource[2];

        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
            sources[i].outputAudioMixerGroup = mixerGroup;
            sources[i].loop = true;
        }

        sources[0].clip = firstAudioClip;
        sources[0].Play();

        loadedSceneName = SceneManager.GetActiveScene().name;
        // The idle source stays disabled until a switch enables it for the fade in.
        sources[1].enabled = false;
    }

    /// <summary>
    /// Destroy action
    /// </summary>
    public void OnDestroy()
    {
        SceneManager.activeSceneChanged -= CheckSceneName;
    }

    /// <summary>
    /// Check scene name.
    /// </summary>
    /// <param name="oldScene"></param>
    /// <param name="newScene"></param>
    private void CheckSceneName(Scene oldScene, Scene newScene)
    {
        bool destroying = false;

        //destroy on new scene load
        if (useOnlyOnScenesWithSameName && !newScene.name.Equals(loadedSceneName))
        {
            destroying = true;
            // A copy in a scene loaded during the fade out takes over.
            if (instance == this)
                instance = null;

            // Min keeps a source that is already quieter from jumping back up; after 1 - progress
            // reaches zero the object is destroyed.
            animator.addAnimation(transform,
                (data) =>
                {
                    float volume = 1 - data.progress;
                    for (int i = 0; i < sources.Length; i++)
                    {
                        sources[i].volume = Mathf.Min(volume, sources[i].volume);
                    }
                },
                destroyFadeOutDuration,
                () =>
                {
                    DestroyImmediate(gameObject);
                },
                1f,
                null,
                TimeType.RealTime);
        }

        // A fading out instance does not start a new track.
        if (resetOnSceneReload && !destroying)
        {
            SwitchToId(onResetId); // restart music to initial on every scene load
        }
    }

    /// <summary>
    /// Switch to id.
    /// </summary>
    /// <param name="id"></param>
    public void SwitchToId(int id)
    {
        // A repeated id is ignored, and playingId starts at 0, so id 0 is treated as already
        // playing before any switch.
        if (playingId == id)
        {
            return; //same audio
        }

        // playingId is stored before the range check, so an invalid id still blocks a later call
        // with that same id.
        playingId = id;

        if (id >= setup.resourcePaths.Length || id < 0)
        {
            Debug.LogError("Id is out of range");
            return;
        }

        StartCoroutine(LoadClipWithId(id));
    }

    /// <summary>
    /// Load clip with id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator LoadClipWithId(int id)
    {
        ResourceRequest request = Resources.LoadAsync<AudioClip>(setup.resourcePaths[id]);
        yield return request;

        // Sources are read after the load completes, so they reflect any switch that finished
        // while loading.
        AudioSource currentSource = sources[sourceSwitch];
        AudioSource nextSource = sources[(sourceSwitch + 1) % sources.Length];

        nextSource.clip = request.asset as AudioClip;

        if (nextSource.clip == null)
        {
            Debug.LogErrorFormat("Resource path id {0} ({1}) not refering to audio clip.", id, setup.resourcePaths[id]);
            yield break;
        }

        // The new track starts at the current playback time so tracks of matching tempo stay
        // aligned.
        nextSource.time = currentSource.time;
        //next source to fadein.
        nextSource.enabled = true;
        nextSource.Play();

        animator.addAnimation(transform,
          (data) =>
          {
              currentSource.volume = 1 - data.progress;
              nextSource.volume = data.progress;
          },
          blendDuration,
          () =>
          {
              // Only when the blend completes does the new source become the current one.
              currentSource.enabled = false;
              sourceSwitch = (sourceSwitch + 1) % sources.Length;
          },
          1f,
          null,
          TimeType.RealTime);
    }

    /// <summary>
    /// Set currently playing music pitch
    /// </summary>
    /// <param name="amount"></param>
    public void SetPitch(float amount = 1)
    {
        if (animator == null)
        {
            Debug.LogError("Assign val animator to edit pitch.");
            return;
        }

        // The pitch change starts from source 0, and both sources are set to the same value on
        // every step.
        float originalPitch = sources[0].pitch;

        animator.addAnimation(transform,
            (data) =>
            {
                float pitch = Mathf.Lerp(originalPitch, amount, data.progress);

                for (int i = 0; i < sources.Length; i++)
                {
                    sources[i].pitch = pitch;
                }
            },
            pitchChangeDuration,
            null,
            0f,
            null,
            TimeType.RealTime);
    }

}
