/// <summary>
/// Raised when the run ends.
/// </summary>
public class EndGame : BelderaEvent<EndGame>
{
}
