/*
 * Smoothly brings the terrain time scale down to zero over smoothTimeStart, holds it there for
 * time seconds, then eases it back over smoothTimeEnd to the value it had before.
 */
using UnityEngine;
using Bonusator;

public class PauseCubes : BonusHandler
{
    public float time=3;
    public float smoothTimeStart = 0.2f;
    public float smoothTimeEnd = 0.4f;

    float originalTerrainTime;

    public override void action(Bonus info, bool consume = true)
    {
        // A second use while the terrain is held keeps the value from before the pause and only
        // starts the hold again.
        if (!IsInvoking("ResetTerrainSpeedBack"))
        {
            // The starting scale is saved so ResetTerrainSpeedBack can return to it.
            originalTerrainTime = Singleton<TimeScaler, DestroyOnLoad>.Instance.terrainTimeScale;
            ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, (c) =>
            {
                Singleton<TimeScaler, DestroyOnLoad>.Instance.terrainTimeScale = Mathf.Lerp(originalTerrainTime, 0, c.progress);
            }, smoothTimeStart);
        }
        CancelInvoke("ResetTerrainSpeedBack");
        // Invoke counts scaled time, so a changed Time.timeScale lengthens or shortens the hold.
        Invoke("ResetTerrainSpeedBack", time);
    }

    public void ResetTerrainSpeedBack()
    {
        ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, (c) =>
        {
            Singleton<TimeScaler, DestroyOnLoad>.Instance.terrainTimeScale = Mathf.Lerp(0, originalTerrainTime, c.progress);
        }, smoothTimeEnd);
    }
}
