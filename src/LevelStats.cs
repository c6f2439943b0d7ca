using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The present run's stats: the highest floor completed, the run's score, the money its tricks
/// earned and the achievements it granted.
/// </summary>
public class LevelStats : Singleton<LevelStats, DestroyOnLoad>
{
    public int maxfloor;
    public int score;
    public int trickMoney;
    public List<string> achievements = new List<string>();

    void Start()
    {
        LevelOperations.Instance.subscribe<TerrainFloorCompleted>(floorCompleted);
    }

    void floorCompleted(TerrainFloorCompleted completed)
    {
        maxfloor = Mathf.Max(maxfloor, completed.floor);
    }

    public int GetTotal()
    {
        return score;
    }

    public int CountTrickMoney()
    {
        return trickMoney;
    }

    public void AddAchievement(string key)
    {
        achievements.Add(key);
        Debug.LogFormat("Achievement {0}", key);
    }
}
