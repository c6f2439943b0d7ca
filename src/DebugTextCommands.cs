/// <summary>
/// A debug command typed in, waiting for the script that reads it ("part-rotation-position" for the
/// terrain); empty when there is none.
/// </summary>
public static class DebugTextCommands
{
    public static string COMMAND = string.Empty;
}
