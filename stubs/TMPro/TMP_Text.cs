// Stand-in for TextMeshPro's text component: its text and font size (nothing is drawn).
namespace TMPro
{
    public partial class TMP_Text : UnityEngine.UI.Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize = 36f;
    }
}
