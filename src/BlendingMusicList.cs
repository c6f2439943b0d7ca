using UnityEngine;

/// <summary>
/// Index in resourcePaths is the id passed to BlendingMusic.SwitchToId.
/// </summary>
[CreateAssetMenu(fileName = "Blending music setup", menuName = "Beldera/Blending music setup")]
public class BlendingMusicList : ScriptableObject
{

    /// <summary>
    /// List of resource paths
    /// </summary>
    public string[] resourcePaths;

}
