/*
 * Shows a label counting whole seconds down in real time, so a paused timeScale does not stop it,
 * then calls onEnd; startCountdown first cancels any running countdown, so only one coroutine
 * writes the label.
 */
using System;
using System.Collections;
using BelderaLogger;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a label with the seconds left, counted in real time, and calls back when they run out.
/// </summary>
public class GuiCountdown : MonoBehaviour
{
    public TMP_Text text;

    private Coroutine running;

    public void startCountdown(int seconds, string label, Action onEnd)
    {
        cancelCountdown();
        CLogger.LogFormat("#countdown# {0} {1}", label, seconds);
        running = StartCoroutine(countdown(seconds, label, onEnd));
    }

    public void cancelCountdown()
    {
        if (running != null)
        {
            StopCoroutine(running);
            running = null;
        }
        text.text = "";
    }

    IEnumerator countdown(int seconds, string label, Action onEnd)
    {
        // With seconds of zero or less the loop is skipped and onEnd runs at once.
        for (int left = seconds; left > 0; left--)
        {
            text.text = label + " " + left;
            yield return new WaitForSecondsRealtime(1);
        }
        // Cleared before onEnd, so onEnd may start a new countdown.
        running = null;
        text.text = "";
        CLogger.LogFormat("#countdown# {0} ended", label);
        onEnd();
    }
}
