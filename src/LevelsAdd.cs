/*
 * Raises the terrain by as many floors as the bonus level allows and consumes one unit. It is
 * offered only once the terrain's maxFloor is above zero. generationAsync is a coroutine that
 * instead fills the lowest floors with parts up to the spawned pickup's height.
 */
using Bonusator;
using UnityEngine;
using AdvancedInspector;
using System.Collections;
using System;

public class LevelsAdd : BonusHandler
{
    private GuiUpdatableText text;

    public int debugCount = 1;

    public float speed = 0.1f;

    public void Start()
    {
        text = GuiUpdatableText.getById("universal");
    }

    public override void action(Bonus info, bool consume)
    {
        // Kept in debugCount so the inspector button test repeats the last use.
        debugCount = info.bonus.GetLimit();
        for (int i = 0; i < debugCount; i++)
        {
            Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUp();
        }
        if (consume)
        {
            this.consume(1);
        }
    }

    [Inspect]
    public void test()
    {
        for (int i = 0; i < debugCount; i++)
        {
            Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUp();
        }
    }

    public override bool CanBeSpawned()
    {
        return Singleton<Level, DestroyOnLoad>.Instance.terrain.maxFloor > 0;
    }

    IEnumerator generationAsync()
    {
        int terrainLength = Singleton<Level, DestroyOnLoad>.Instance.terrain.terrain.Length;

        //store minimum height value
        int minHeight = Int32.MaxValue;
        for(int terrainCounter=0; terrainCounter < terrainLength; terrainCounter++)
        {
            if (Singleton<Level, DestroyOnLoad>.Instance.terrain.terrain[terrainCounter] < minHeight)
                minHeight = Singleton<Level, DestroyOnLoad>.Instance.terrain.terrain[terrainCounter];
        }

        //take the first part in future
        FlatPart flat = Singleton<Parts, DontDestroyOnLoad>.Instance.getFlatPart(1);
        Part part = Singleton<Parts, DontDestroyOnLoad>.Instance.getPart(flat.id);
        
        //calculate debug count
        debugCount = Singleton<BonusSpawner, DestroyOnLoad>.Instance.getActualSpawnedHeight() - minHeight;

        for (int floor = 0; floor < debugCount; floor++)
        {
            int start = Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected;
            int multiplier = (int) Singleton<Level, DestroyOnLoad>.Instance.Mc.direction;

            for (int lenghtCounter = 0; lenghtCounter < terrainLength; lenghtCounter++)
            {
                // Steps start 5 columns behind the player's step and go along its direction of
                // travel.
                int step = CollisionResolver.normalizeStep(start + (lenghtCounter - 5) * multiplier);

                // Only columns exactly at the floor being filled get a part, one part per speed
                // seconds.
                if(Singleton<Level, DestroyOnLoad>.Instance.terrain.terrain[step] == minHeight + floor)
                {
                    Singleton<Level, DestroyOnLoad>.Instance.terrain.generatePart(part, 0, step);
                    yield return new WaitForSeconds(speed);
                }
            }
        }
    }
}
