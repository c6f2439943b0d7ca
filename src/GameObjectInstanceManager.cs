using UnityEngine;

/// <summary>
/// Pools plain objects (e.g. the trick preview's cubes) by their transforms.
/// </summary>
public class GameObjectInstanceManager : InstanceManager<Transform>
{
}
