/// <summary>
/// The combo display; active while a trick label is shown.
/// </summary>
public class GuiComboHandler : Singleton<GuiComboHandler>
{
    public bool active;
}
