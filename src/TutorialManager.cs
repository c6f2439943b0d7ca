using UnityEngine;

/// <summary>
/// Sits on the Level; tutorialDone tells the ring's scripts that taps and pickups are allowed.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public bool tutorialDone;
}
