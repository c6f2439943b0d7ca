using UnityEngine;

/// <summary>
/// Whether the game is being recorded for a replay, and the time since recording started.
/// </summary>
public class GlobalReplay : Singleton<GlobalReplay>
{
    public enum State { Idle, Recording }

    public State state = State.Idle;
    public static float time;

    void Update()
    {
        if (state == State.Recording)
        {
            time += Time.deltaTime;
        }
    }
}
