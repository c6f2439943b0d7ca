using UnityEngine;

namespace Bonusator
{
    /// <summary>
    /// A pickup on the ring. The runner picks it up by reaching it, which runs its bonus; a piece
    /// landing on its column buries it. Either way the spawner may spawn the next one.
    /// </summary>
    public abstract class AbstractBonusPoint : MonoBehaviour
    {
        public Bonus info;

        public float pickupDistance = 0.8f;

        public void Spawn()
        {
            BelderaLogger.CLogger.LogFormat("#bonus# {0} spawned at {1}", info.name, transform.position);
            AfterSpawn();
        }

        public bool CanBeSpawned()
        {
            return info.handler.CanBeSpawned();
        }

        void Update()
        {
            Level level = Singleton<Level, DestroyOnLoad>.Instance;
            if (Vector3.Distance(level.playerTr.position, transform.position) < pickupDistance)
            {
                BelderaLogger.CLogger.LogFormat("#bonus# {0} picked up", info.name);
                // A pickup is free: the bonus's product keeps its level.
                info.handler.action(info, false);
                AfterUsed();
                Remove();
            }
            else if (level.terrain.stayTerrain[CollisionResolver.getStep(CollisionResolver.getPositionAngle(transform.position))] > transform.position.y)
            {
                BelderaLogger.CLogger.LogFormat("#bonus# {0} buried", info.name);
                AfterDestroy();
                Remove();
            }
        }

        void Remove()
        {
            gameObject.SetActive(false);
            Singleton<BonusSpawner, DestroyOnLoad>.Instance.spawned = false;
        }

        protected virtual void AfterSpawn()
        {
        }

        protected virtual void AfterDestroy()
        {
        }

        protected virtual void AfterUsed()
        {
        }
    }
}
