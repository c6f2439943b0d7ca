/// <summary>
/// Raised when an ended run goes on.
/// </summary>
public class Resurrect : BelderaEvent<Resurrect>
{
}
