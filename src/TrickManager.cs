using UnityEngine;

/// <summary>
/// The player's tricks.
/// </summary>
public class TrickManager : MonoBehaviour
{
}
