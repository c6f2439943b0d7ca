using UnityEngine;

/// <summary>
/// Turns a jump gesture into a jump when the runner stands on the ground and the column ahead is
/// low enough: the Animator gets its height (jumpHeight) and the jump trigger. A jump asked in the
/// air is not set and is marked waiting until the next gesture (resetWaiting).
/// </summary>
public class JumpResolver : MonoBehaviour
{
    public float groundTolerance = 0.1f;
    public int maxJumpHeight = 2;
    public bool waiting;
    MotionControl mc;

    void OnEnable()
    {
        mc = GetComponent<MotionControl>();
    }

    public void resetWaiting()
    {
        waiting = false;
    }

    /// <summary>True when the jump is set; force jumps even when the runner is not on the ground.</summary>
    public bool resolveJump(bool force)
    {
        int height = mc.terrain.localPredictedTerrain[1];
        if ((!force && mc.distanceToGround > groundTolerance) || height > maxJumpHeight)
        {
            waiting = !force;
            return false;
        }
        waiting = false;
        mc.mp.SetInteger(mc.mp.jumpHeight, Mathf.Max(0, height));
        mc.mp.SetTrigger(mc.mp.jump);
        BelderaLogger.CLogger.LogFormat<JumpResolver>("Jump to height {0}", height);
        return true;
    }
}
