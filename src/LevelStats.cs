using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The run's statistics: the highest floor reached, from the ring's TerrainFloorCompleted events,
/// and the achievements granted on the way.
/// </summary>
public class LevelStats : Singleton<LevelStats, DestroyOnLoad>
{
    public int maxfloor;
    public List<string> achievements = new List<string>();

    void OnEnable()
    {
        Singleton<LevelOperations>.Instance.subscribe<TerrainFloorCompleted>(floorCompleted);
    }

    void floorCompleted(TerrainFloorCompleted data)
    {
        maxfloor = Mathf.Max(maxfloor, data.floor);
    }

    public void AddAchievement(string key)
    {
        if (!achievements.Contains(key))
        {
            achievements.Add(key);
            BelderaLogger.CLogger.LogFormat<LevelStats>("Achievement {0}.", key);
        }
    }
}
