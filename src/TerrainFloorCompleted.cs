/// <summary>
/// Raised when the ring's floor changes: floor counts the raised floors too, physicFloor only the
/// landed pieces. physic is false when the floor line was added by the LineAdder.
/// </summary>
public class TerrainFloorCompleted : BelderaEvent<TerrainFloorCompleted>
{
    public int floor;
    public int physicFloor;
    public bool physic;

    public TerrainFloorCompleted(int floor, int physicFloor, bool physic)
    {
        this.floor = floor;
        this.physicFloor = physicFloor;
        this.physic = physic;
    }

    public TerrainFloorCompleted()
    {
    }
}
