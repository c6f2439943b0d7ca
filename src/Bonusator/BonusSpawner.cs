/*
 * Spawns in-game bonus pickups on a timer once the tutorial is done. Awake creates one inactive
 * pickup for each bonus that has a spawn prefab. Each time timeToNextSpawn elapses while no pickup
 * is out, Update finds the highest predicted terrain point on the far half of the circle. It then
 * picks a random pickup whose CanBeSpawned allows it, places it there and activates it.
 */
using UnityEngine;

namespace Bonusator
{
    public class BonusSpawner : Singleton<BonusSpawner, DestroyOnLoad>
    {
        public float timeToNextSpawn;
        public float lastSpawn=0;

        BonusManager manager;

        public bool spawned;

        /// <summary>
        /// spawnable and preloaded are filled together in Awake, one entry each per bonus with an
        /// inGameSpawnObject.
        /// </summary>
        System.Collections.Generic.List<Bonus> spawnable;

        System.Collections.Generic.List<AbstractBonusPoint> preloaded;

        int lastSpawned;

        [System.NonSerialized]
        public AbstractBonusPoint lastSpawnedBonus;
        TutorialManager tutorial;

        public int getActualSpawnedHeight()
        {
            return Mathf.FloorToInt(preloaded[lastSpawned].transform.position.y);
        }

        public void Awake()
        {
            manager = Singleton<BonusManager, DestroyOnLoad>.Instance;
            tutorial = Singleton<Level, DestroyOnLoad>.Instance.GetComponent<TutorialManager>();

            spawnable = new System.Collections.Generic.List<Bonus>();
            preloaded = new System.Collections.Generic.List<AbstractBonusPoint>();
            for (int i = 0; i < manager.bonuses.Length; i++)
            {
                if (manager.bonuses[i].inGameSpawnObject != null)
                {
                    spawnable.Add(manager.bonuses[i]);
                    AbstractBonusPoint point = GameObject.Instantiate(manager.bonuses[i].inGameSpawnObject);
                    point.gameObject.SetActive(false);
                    // Each pickup keeps its Bonus, so later code can reach its handler through
                    // info.
                    point.info = manager.bonuses[i];
                    preloaded.Add(point);
                }
            }
        }



        public Vector3 getSpawnPosition()
        {
            // The fallback spot is the step half a circle away from the player's current step.
            int spawnStep = CollisionResolver.normalizeStep(Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected + Singleton<Level, DestroyOnLoad>.Instance.circleSteps / 2);
            int height=0;
            // Scans the middle half of the predicted terrain, for example indices 10 to 29 when
            // circleSteps is 40, keeps the first highest column and turns its index into a step in
            // the player's direction of travel.
            for (int i = Singleton<Level, DestroyOnLoad>.Instance.circleSteps/4; i < Singleton<Level, DestroyOnLoad>.Instance.circleSteps / 4 * 3; i++)
            {
                if (Singleton<Level, DestroyOnLoad>.Instance.Mc.terrain.localPredictedTerrain[i] > height)
                {
                    height = Singleton<Level, DestroyOnLoad>.Instance.Mc.terrain.localPredictedTerrain[i];
                    spawnStep = CollisionResolver.normalizeStep(Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected + i * (int)Singleton<Level, DestroyOnLoad>.Instance.Mc.direction);
                }
            }
            // A spot whose settled terrain is below maxHeight - 1 is rejected with y = -1, which
            // Update reads as no place to spawn.
            if (Singleton<Level, DestroyOnLoad>.Instance.terrain.stayTerrain[spawnStep] < Singleton<Level, DestroyOnLoad>.Instance.terrain.maxHeight - 1)
            {
                return new Vector3(0, -1f, 0);
            }
            float Y = Singleton<Level, DestroyOnLoad>.Instance.terrain.stayTerrain[spawnStep] + 0.5f;
            return CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(spawnStep), Y);
        }

        public void Update()
        {
            if (lastSpawn + timeToNextSpawn < Time.timeSinceLevelLoad && !spawned && tutorial.tutorialDone)
            {
                // The timer restarts on every attempt, even when nothing can be spawned.
                lastSpawn = Time.timeSinceLevelLoad;
                if (spawnable.Count > 0)
                {
                    //choose bonus pivot and try to spawn
                    Vector3 pivot = getSpawnPosition();
                    if (pivot.y < 0)
                    {
                        // Setting lastSpawn to now - timeToNextSpawn + 0.5 makes the timer
                        // condition true again 0.5 s later.
                        lastSpawn = Time.timeSinceLevelLoad - timeToNextSpawn + 0.5f; //Hack, wait +0.5f to next try.
                        return;
                    }

                    AbstractBonusPoint random = PickRandomBonus();
                    if (random != null)
                    {
                        lastSpawnedBonus = random;
                        random.transform.position = pivot;
                        random.Spawn();
                        random.gameObject.SetActive(true);
                        // Update spawns nothing more while spawned stays true.
                        spawned = true;
                    }
                }
            }
        }

        private void ShuffleBonuses()
        {
            for (int i=0;i<preloaded.Count;i++)
            {
                AbstractBonusPoint saved = preloaded[i];
                // Fisher–Yates shuffle: each slot swaps with a random slot at or after it.
                int randomIndex = UnityEngine.Random.Range(i, preloaded.Count);
                preloaded[i] = preloaded[randomIndex];
                preloaded[randomIndex] = saved;
            }
        }

        /// <summary>
        /// Picks bonus point that can be spawned.
        /// </summary>
        /// <returns>Spawned bonus point or null.</returns>
        public AbstractBonusPoint PickRandomBonus()
        {
            ShuffleBonuses();
            // Random.Range with int arguments excludes the maximum, so the start index lies
            // between 0 and Count - 1.
            lastSpawned = Mathf.RoundToInt( UnityEngine.Random.Range(0, spawnable.Count));
            int start = lastSpawned;
            while(true)
            {
                AbstractBonusPoint point = preloaded[lastSpawned];
                if (point.CanBeSpawned())
                {
                    return point;
                }

                // Walks forward in a circle from the random start: with Count 3 and start 2 it
                // checks 2, 0 and 1, then returns null on reaching 2 again.
                lastSpawned = (lastSpawned + 1) % spawnable.Count;
                if(lastSpawned == start)
                {
                    BelderaLogger.CLogger.LogWarningFormat("#bonus# now bonus that can be spwaned!");
                    return null;
                }
            }
        }
    }
}
