/// <summary>
/// Event with no data of its own, raised by setStay before it settles a part.
/// </summary>
public class PartFalled : BelderaEvent<PartFalled> {
}
