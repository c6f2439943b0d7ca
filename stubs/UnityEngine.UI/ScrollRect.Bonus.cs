// Stand-in for UnityEngine.UI's ScrollRect as the tower menu reads it: the horizontal scroll
// position beside the vertical one (0 left, 1 right).
namespace UnityEngine.UI
{
    public partial class ScrollRect
    {
        public float horizontalNormalizedPosition;

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }
}
