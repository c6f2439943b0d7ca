// One enum under both names: TimeType, and ValueAnimator.TimeType as the animator's files write it.
global using TimeType = ValueAnimator.TimeType;

namespace ValueAnimator
{
    /// <summary>
    /// Whether a delay or animation runs on the game's scaled time or on real time.
    /// </summary>
    public enum TimeType
    {
        GameTime,
        RealTime
    }
}
