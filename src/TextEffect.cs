using UnityEngine;

/// <summary>
/// An effect on a text.
/// </summary>
public class TextEffect : MonoBehaviour
{
}
