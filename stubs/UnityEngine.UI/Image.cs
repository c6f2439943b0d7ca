// Stand-in for UnityEngine.UI's Image: the sprite it shows (nothing is drawn).
namespace UnityEngine.UI
{
    public partial class Image : MonoBehaviour
    {
        public Sprite sprite;

        public bool IsDestroyed() { return destroyed; }
    }
}
