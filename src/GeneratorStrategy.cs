/*
 * Base asset for terrain generation strategies. Subclasses implement newPart and StrategyUpdate,
 * and they reach the terrain generator and the player's MotionControl through the current Level
 * singleton. The MotionControl is cached after its first lookup.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Generator strategy", menuName = "Beldera/Terrain strategy/generator")]
public abstract class GeneratorStrategy : ScriptableObject {
    private MotionControl _player;

    public abstract void newPart();

    public abstract void StrategyUpdate();

    protected TerrainGenerator terrain {
        get {
            return Singleton<Level, DestroyOnLoad>.Instance.terrain;
        }
    }

    protected MotionControl player {
        get {
            if (_player == null) {
                _player = Singleton<Level, DestroyOnLoad>.Instance.player.GetComponent<MotionControl>();
            }
            return _player;
        }
    }
}
