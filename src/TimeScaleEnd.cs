/// <summary>
/// Event with no payload that is raised when a time scale change finishes.
/// </summary>
public class TimeScaleEnd : BelderaEvent<TimeScaleEnd>
{
}
