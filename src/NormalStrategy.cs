using UnityEngine;

/// <summary>
/// Normal play: every 1/spawnSpeed seconds of terrain time a random part in a random rotation falls
/// into the lowest, longest hole of the ring.
/// </summary>
[CreateAssetMenu(fileName = "Normal strategy", menuName = "Beldera/Terrain strategy/normal")]
public class NormalStrategy : GeneratorStrategy
{
    float sinceSpawn;

    public override void StrategyUpdate()
    {
        sinceSpawn += TimeScaler.terrainDeltaTime;
        if (sinceSpawn >= 1f / Singleton<Level, DestroyOnLoad>.Instance.spawnSpeed)
        {
            sinceSpawn = 0;
            newPart();
        }
    }

    /// <summary>
    /// The part starts within the hole when it fits, else at the hole's start.
    /// </summary>
    public override void newPart()
    {
        FillHoleInfo hole = terrain.getBaseLength();
        Part part = Parts.Instance.getPart();
        int rotation = Random.Range(0, 4);
        int width = part.shapes[rotation].Length;
        int position = hole.position + Random.Range(0, Mathf.Max(1, hole.size - width + 1));
        terrain.generatePart(part, rotation, CollisionResolver.normalizeStep(position), terrain.getOffset());
    }
}
