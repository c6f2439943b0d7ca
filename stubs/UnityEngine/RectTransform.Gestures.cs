// Stand-in for the engine's RectTransform: the world corners of its rectangle.
namespace UnityEngine
{
    public partial class RectTransform
    {
        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector2 min = -Vector2.Scale(sizeDelta, pivot), max = Vector2.Scale(sizeDelta, Vector2.one - pivot);
            corners[0] = TransformPoint(new Vector3(min.x, min.y, 0f));
            corners[1] = TransformPoint(new Vector3(min.x, max.y, 0f));
            corners[2] = TransformPoint(new Vector3(max.x, max.y, 0f));
            corners[3] = TransformPoint(new Vector3(max.x, min.y, 0f));
        }
    }
}
