/*
 * Runs the effect of another bonus, picked at random among those whose pickup can currently spawn,
 * passes on the consume flag, and then consumes one unit of its own.
 */
using Bonusator;
using UnityEngine;

public class RandomBonus : BonusHandler
{
    public void Awake()
    {

    }

    public override void action(Bonus info, bool consume = true)
    {
        BonusSpawner spawner = Singleton<BonusSpawner, DestroyOnLoad>.Instance;
        while (true)
        {
            AbstractBonusPoint bonusPoint = spawner.PickRandomBonus();
            // With nothing spawnable the loop stops, and only this bonus's own unit is consumed.
            if (bonusPoint == null)
                break;
            if (bonusPoint != info.inGameSpawnObject)
            {
                bonusPoint.info.handler.action(bonusPoint.info, consume);
                break;
            }
        }
        
        if (consume)
        {
            this.consume(1);
        }
    }

    public override bool CanBeSpawned()
    {
        return true;
    }
}
