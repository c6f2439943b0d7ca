using UnityEngine;
using Bonusator;

/// <summary>
/// Either hits the player at once when the shield is up (the shield takes the hit), or plays a
/// ragdoll, slows time and kills the player after ragdollTime real seconds.
/// </summary>
public class DieBonus : BonusHandler
{
    public float ragdollTime = 0.2f;
    public float slowTime = 0.05f;
    public float slowTimeTransitionDuration = 0.6f;

    public int minLevel = 20;

    ShieldField playerField;

    LifeControl lc;
    RagdollControl ragdoll;

    public void Awake()
    {
        lc = Singleton<Level, DestroyOnLoad>.Instance.Mc.GetComponent<LifeControl>();
        if (lc != null)
        {
            ragdoll = lc.GetComponent<RagdollControl>();
            playerField = lc.GetComponent<ShieldField>();
        }
    }

    public override void action(Bonus info, bool consume = true)
    {
        if(playerField != null && playerField.isShieldActive)
        {
            lc.die();
        }
        else
        {

            if (ragdoll != null)
            {
                ragdoll.enableRagdoll(true);
            }
            Singleton<TimeScaler, DestroyOnLoad>.Instance.setTime(slowTime, slowTimeTransitionDuration);
            // Real time is used because game time has just been slowed to slowTime.
            Invoker.InvokeDelayed(DieDelayled, ragdollTime, TimeType.RealTime);

        }
        if (consume)
        {
            this.consume(1);
        }
    }

    void DieDelayled()
    {
        lc.die();
    }

    public override bool CanBeSpawned()
    {
        // Only offered after another pickup has been spawned, never twice in a row, and only above
        // minLevel floors.
        return Singleton<BonusSpawner, DestroyOnLoad>.Instance.lastSpawnedBonus != null
            && !(Singleton<BonusSpawner, DestroyOnLoad>.Instance.lastSpawnedBonus.info.handler is DieBonus)
            && Singleton<LevelStats, DestroyOnLoad>.Instance.maxfloor > minLevel;
    }
}
