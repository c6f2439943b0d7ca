/*
 * Grants a timed player shield whose length in seconds comes from the bonus level, and schedules
 * the warning phase that ends it. Like the flash bonus, it is offered only when neither protection
 * is already running.
 */
using Bonusator;
using UnityEngine;

public class ActivateShield : BonusHandler
{
    public int lives = 3;

    public float wanringTime = 3;

    private ShieldField playerField;
    private FlashMode flashMode;

    public void Awake()
    {
        playerField = FindObjectOfType<ShieldField>();
        flashMode = FindObjectOfType<FlashMode>();
    }

    public override void action(Bonus info, bool consume = true)
    {
        if(playerField != null)
        {
            lives = info.bonus.GetLimit();
            playerField.Enable(true, 1);
            // A shield enabled again before the warning starts is left to its new end.
            int enabledAs = playerField.enableCount;
            // The warning starts wanringTime game seconds before the end: with a limit of 10 and
            // wanringTime 3 it begins at 7 s and lasts 3 s.
            Invoker.InvokeDelayed(() =>
            {
                if (enabledAs == playerField.enableCount)
                    playerField.DisableWithWarning(wanringTime, -1);
            }, lives - wanringTime, TimeType.GameTime);
        }

        if (consume)
        {
            this.consume(1);
        }
    }

    public override bool CanBeSpawned()
    {
        return playerField == null || playerField.isShieldActive || (flashMode != null && flashMode.isActive) ? false : true;
    }
}
