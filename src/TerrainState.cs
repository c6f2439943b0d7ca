/// <summary>
/// A snapshot of the ring: the landed heights and a record of each piece in play.
/// </summary>
public class TerrainState
{
    public int[] stayTerrain;
    public PartHandler.Record[] parts;
}
