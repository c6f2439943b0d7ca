// Stand-in for UnityEngine.UI's Image: its sprite and fill amount (nothing is drawn).
namespace UnityEngine.UI
{
    public partial class Image : Graphic
    {
        public float fillAmount = 1f;
    }
}
