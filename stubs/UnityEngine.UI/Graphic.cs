// Stand-in for UnityEngine.UI's Graphic: the colour a UI element is drawn with (nothing is drawn).
namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>() as RectTransform; } }
    }
}
