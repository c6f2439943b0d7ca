/// <summary>
/// Raised when the ring is raised by one floor without a piece landing.
/// </summary>
public class MoveTerrainUp : BelderaEvent<MoveTerrainUp>
{
}
