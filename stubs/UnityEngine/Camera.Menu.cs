// Stand-in for the engine's Camera and Gizmos as the menu uses them (nothing is drawn).
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
    }

    public static partial class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
