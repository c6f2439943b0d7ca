/*
 * Event payload that carries the player's new floor as an integer; the terrain scanner publishes
 * it whenever that floor changes.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PlayerHeightChanged : BelderaEvent<PlayerHeightChanged>
{
    public int height;

    public PlayerHeightChanged(int height)
    {
        this.height = height;
    }

    public PlayerHeightChanged()
    {
    }
}
