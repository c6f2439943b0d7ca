using UnityEngine;

/// <summary>
/// The runner's life: die ends the game (EndGame) once, unless the component is disabled.
/// </summary>
public class LifeControl : MonoBehaviour
{
    public bool dead;
    public PartHandler killedBy;

    public void die(PartHandler handler = null)
    {
        if (!enabled || dead) return;
        dead = true;
        killedBy = handler;
        BelderaLogger.CLogger.Log<LifeControl>("Player died" + (handler != null ? " under " + handler.name : string.Empty));
        LevelOperations.Instance.call<EndGame>(BelderaEvent<EndGame>.Default);
    }
}
