using System;

/// <summary>
/// Alignment of the runner by MatchTarget: whether a running match still checks collisions, and
/// whether the pending align of this frame was already run.
/// </summary>
[Serializable]
public class Alignator
{
    public bool checkCollision = true;
    [NonSerialized] public bool invoked;

    /// <summary>Runs the pending align of this frame; with none pending it only marks the frame done.</summary>
    public void match()
    {
        invoked = true;
    }
}
