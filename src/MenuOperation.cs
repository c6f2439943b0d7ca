/// <summary>
/// The menu's view changes; MenuOperations runs the event of the one asked for.
/// </summary>
public enum MenuOperation
{
    HomeShow,
    TricksShow
}
