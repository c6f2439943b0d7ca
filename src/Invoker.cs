using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay, on game time (paused with timeScale 0) or on real time.
/// </summary>
public class Invoker : Singleton<Invoker, DontDestroyOnLoad>
{
    public static void InvokeDelayed(Action action, float delay, TimeType timeType)
    {
        Instance.StartCoroutine(Delayed(action, delay, timeType));
    }

    private static IEnumerator Delayed(Action action, float delay, TimeType timeType)
    {
        if (timeType == TimeType.RealTime)
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }
        action();
    }
}
