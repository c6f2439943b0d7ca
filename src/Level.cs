using System;
using UnityEngine;

/// <summary>
/// The scene's ring: how many columns it has, its radius and block height, how fast pieces start
/// and spawn, and the objects the ring's scripts reach through it (player, terrain, camera). The
/// TutorialManager sits on the same object.
/// </summary>
public class Level : Singleton<Level, DestroyOnLoad>
{
    public int circleSteps = 30;
    public float radius = 4.76f;
    public float blockHeight = 1f;
    public float blockDrag = 0f;
    public float startBlockSpeed = 4f;
    /// <summary>
    /// Pieces spawned per second of terrain time.
    /// </summary>
    public float spawnSpeed = 1f;
    public LayerMask stayCubes;

    public GameObject player;
    public Transform playerTr;
    public MotionControl Mc;
    public TerrainGenerator terrain;
    public Camera cam;
    public Gesturator.GesturatorRoot gesturator;

    public LevelSettings settings = new LevelSettings();

    /// <summary>
    /// Degrees of the ring one column takes.
    /// </summary>
    public float angleStep
    {
        get { return 360f / circleSteps; }
    }

    /// <summary>
    /// Names of the layers a piece is on while it falls and once it has landed.
    /// </summary>
    [Serializable]
    public class LevelSettings
    {
        public string fallingCubeLayerString = "FallingCubes";
        public string stayCubeLayerString = "StayCubes";
    }
}
