// Stand-in for the engine's GUIStyle (immediate-mode GUI text style); nothing is drawn.
namespace UnityEngine
{
    public class GUIStyle
    {
    }
}
