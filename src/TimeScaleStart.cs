/// <summary>
/// Event that carries a transition duration and a target time scale. Default refills one shared
/// static instance and returns it, so each call overwrites what earlier callers hold.
/// </summary>
public class TimeScaleStart : BelderaEvent<TimeScaleStart>
{
    public float duration, endTime;

    private static TimeScaleStart _default = new TimeScaleStart();
    public static TimeScaleStart Default(float duration, float time)
    {
        _default.duration = duration;
        _default.endTime = time;
        return _default;
    }
}
