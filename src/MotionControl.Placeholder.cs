using UnityEngine;

/// <summary>
/// PLACEHOLDER until MotionControl.cs (the runner) compiles: only the members the ring reads
/// (the player's column and floor). Delete this file when MotionControl.cs leaves the Compile
/// Remove list.
/// </summary>
public class MotionControl : MonoBehaviour
{
    public int stepCorrected;
    public int floor;
}
