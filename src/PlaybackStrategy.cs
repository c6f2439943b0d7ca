using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replays recorded parts: each one is spawned when the replay's time reaches its record's time.
/// </summary>
public class PlaybackStrategy : GeneratorStrategy
{
    public List<TerrainRecorder.Record> record;
    int next;

    public override void StrategyUpdate()
    {
        while (record != null && next < record.Count && record[next].time <= GlobalReplay.time)
        {
            newPart();
        }
    }

    public override void newPart()
    {
        TerrainRecorder.Record r = record[next++];
        terrain.generatePart(Parts.Instance.getPart(r.cubeId), r.cubeRotation, r.cubePosition, terrain.getOffset());
    }
}
