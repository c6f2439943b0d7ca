using System.Linq;
using UnityEngine;

/// <summary>
/// A text of the game's UI that scripts find by its id.
/// </summary>
public class GuiUpdatableText : MonoBehaviour
{
    public string id;

    public static GuiUpdatableText getById(string id)
    {
        return FindObjectsOfType<GuiUpdatableText>().FirstOrDefault(t => t.id == id);
    }
}
