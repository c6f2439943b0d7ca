/*
 * Grants the flash power-up: on use it sets the scene's FlashMode to shield strength 1 and a
 * duration taken from the bonus level, enables it and consumes one unit, and it is offered only
 * when neither flash nor player shield is active.
 */
using Bonusator;
using UnityEngine;

public class ActivateFlash : BonusHandler
{
    public int lives = 1;

    private ShieldField playerField;
    private FlashMode flashMode;

    public void Awake()
    {
        playerField = FindObjectOfType<ShieldField>();
        flashMode = FindObjectOfType<FlashMode>();
    }

    public override void action(Bonus info, bool consume = true)
    {
        if (flashMode != null)
        {
            flashMode.shieldStrength = 1;
            flashMode.bonusDuration = info.bonus.GetLimit();
            flashMode.Enable();
        }
        if (consume)
        {
            this.consume(1);
        }
    }

    public override bool CanBeSpawned()
    {
        return !(flashMode == null || flashMode.isActive || (playerField != null && playerField.isShieldActive));
    }}
