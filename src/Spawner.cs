/*
 * Reuses a fixed pool of objects. Every rate seconds it activates the next one at a random local
 * position inside spawnArea, and when hideAfter is positive it deactivates that object hideAfter
 * seconds of game time later. hide sets ending, which stops spawning; Update then waits until
 * every pooled object is inactive before it switches the spawner off.
 */
using UnityEngine;
using UnityEngine.Events;

public class Spawner : ScenePart
{
    public float rate = 5;
    public float hideAfter = 5;
    public Bounds spawnArea;
    public Transform[] objects;

    bool ending;
    public float lastSpawn = 0;
    int counter = 0;

    public UnityEvent onSpawned;

    public override void show()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        // Clearing ending stops a pending hide from finishing, including the delayed forced
        // shutdown.
        ending = false; 
    }

    public void Update()
    {
        if (!ending)
        {
            // lastSpawn starts at 0, so the first spawn waits until the level has run for rate
            // seconds.
            if (lastSpawn + rate < Time.timeSinceLevelLoad)
            {
                // Objects are taken in order; with 3 objects the fourth spawn moves the first
                // again, even if it is still active.
                Transform relatedObject = objects[counter++ % objects.Length];
                relatedObject.localPosition = spawnArea.center + new Vector3(
                                            UnityEngine.Random.Range(-spawnArea.extents.x, spawnArea.extents.x),
                                            UnityEngine.Random.Range(-spawnArea.extents.y, spawnArea.extents.y),
                                            UnityEngine.Random.Range(-spawnArea.extents.z, spawnArea.extents.z));
                relatedObject.gameObject.SetActive(true);
                onSpawned.Invoke();

                // A hideAfter of 0.001 or less leaves spawned objects active.
                if (hideAfter > 0.001f)
                    Invoker.InvokeDelayed(() =>
                    {
                        relatedObject.gameObject.SetActive(false); }, hideAfter, TimeType.GameTime);

                lastSpawn = Time.timeSinceLevelLoad;
            }

        } else
        {
            for(int i = 0; i < objects.Length;i++)
            {
                // Any object that is still active keeps the spawner running for this frame.
                if (objects[i].gameObject.activeSelf)
                    return;
            }
            ending = false;
            gameObject.SetActive(false);
        }
    }

    public override void hide()
    {
        ending = true;
        // A fallback that forces everything off 10 s of game time after hide, unless the spawner
        // is already inactive or shown again.
        Invoker.InvokeDelayed(()=> {
            if (!ending || !gameObject.activeSelf)
                return;

            for (int i=0; i < objects.Length;i++)
            {
                objects[i].gameObject.SetActive(false);
            }

            ending = false;
            gameObject.SetActive(false); }, 10, TimeType.GameTime);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + spawnArea.center, spawnArea.size);
    }
}
