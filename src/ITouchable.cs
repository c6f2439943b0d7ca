/// <summary>
/// Something in the scene that answers a tap.
/// </summary>
public interface ITouchable
{
    void touch();
}
