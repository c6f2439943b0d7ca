// Stand-in for the engine's GUIStyle (immediate-mode GUI text style); nothing is drawn.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor;
    }
}
