/*
 * Plays a floor-reached animation and an optional sound at the height of each completed floor.
 * Events that arrive within minTimeBetween of the last playback are queued and replayed by a
 * delayed Invoke, so a burst of events plays one after another.
 */
using System.Collections.Generic;
using UnityEngine;

public class NextLevelReached : MonoBehaviour
{

    TrickManager manager;
    GuiUpdatableText text;
    float lastInvoked;
    public string sound;
    Animation anim;
    public float minTimeBetween = 1;

    Queue<TerrainFloorCompleted> waiting = new Queue<TerrainFloorCompleted>();

    // Use this for initialization
    void Start()
    {
        manager = Singleton<Level>.Instance.player.GetComponent<TrickManager>();
        Singleton<LevelOperations>.Instance.subscribe<TerrainFloorCompleted>(animate);

        text = GuiUpdatableText.getById("universal");
        anim = GetComponent<Animation>();
    }

    void animateWaiting()
    {
        if (waiting.Count > 0)
        {
            animate(waiting.Dequeue());
        }
    }

    void animate(TerrainFloorCompleted data)
    {
        if (lastInvoked + minTimeBetween > Time.timeSinceLevelLoad)
        {
            waiting.Enqueue(data);
            // Waits out the rest of the cooldown plus 0.01 s: a last play at 10 and an event at
            // 10.4 with minTimeBetween 1 give 0.61 s.
            Invoke("animateWaiting", minTimeBetween - (Time.timeSinceLevelLoad - lastInvoked) + 0.01f);
            return;
        }
        transform.position = new Vector3(transform.position.x, data.physicFloor, transform.position.z);
        // Rewinds the clip so each playback starts from the beginning.
        anim[anim.clip.name].normalizedTime = 0;
        if (!string.IsNullOrEmpty(sound))
        {
            Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(sound);
        }
        anim.Play();
        lastInvoked = Time.timeSinceLevelLoad;
    }
}
