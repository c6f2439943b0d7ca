/// <summary>
/// Base of the events sent through LevelOperations. Default is a shared instance for events that
/// carry no data.
/// </summary>
public class BelderaEvent<T> where T : BelderaEvent<T>, new()
{
    public static readonly T Default = new T();
}
