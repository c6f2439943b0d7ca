using UnityEngine;

/// <summary>
/// The camera round the ring; dragCamera lets the player drag it.
/// </summary>
public class CircleCamera : MonoBehaviour
{
    public bool dragCamera;
}
