using UnityEngine;

namespace Beldera.Gui
{
    /// <summary>
    /// The finger that shows the tutorial gesture control how to draw.
    /// </summary>
    public class GuiTutorialFinger : MonoBehaviour
    {
    }
}
