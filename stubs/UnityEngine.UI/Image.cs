// Stand-in for UnityEngine.UI's Image: the sprite it shows and its fill amount (nothing is drawn).
namespace UnityEngine.UI
{
    public partial class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        public bool IsDestroyed() { return destroyed; }
    }
}
