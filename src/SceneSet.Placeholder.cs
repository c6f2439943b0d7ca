using UnityEngine;

/// <summary>
/// PLACEHOLDER until SceneSet.cs (scene progression) compiles: only the members the ring reads
/// (the pieces' material, the scene's cube colours). Delete this file when SceneSet.cs leaves the
/// Compile Remove list.
/// </summary>
public class SceneSet : Singleton<SceneSet, DestroyOnLoad>
{
    public Material defMaterial;
    public Scene actualScene;

    [System.Serializable]
    public struct Scene
    {
        public Color[] cubeColors;
    }
}
