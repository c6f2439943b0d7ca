using UnityEngine;

/// <summary>
/// The runner's life: die ends the game (EndGame) once, unless the component is disabled or a
/// shield takes the hit.
/// </summary>
public class LifeControl : MonoBehaviour
{
    public bool dead;
    public PartHandler killedBy;

    public void die(PartHandler handler = null)
    {
        if (!enabled || dead) return;
        // A raised shield takes the hit instead of the runner.
        ShieldField field = GetComponent<ShieldField>();
        if (field != null && field.isShieldActive)
        {
            field.Hit();
            return;
        }
        dead = true;
        killedBy = handler;
        BelderaLogger.CLogger.Log<LifeControl>("Player died" + (handler != null ? " under " + handler.name : string.Empty));
        LevelOperations.Instance.call<EndGame>(BelderaEvent<EndGame>.Default);
    }
}
