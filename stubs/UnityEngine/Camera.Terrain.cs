// Stand-in for the engine's screen-to-world ray of a perspective camera (the engine's default field of
// view of 60 degrees, the screen's aspect), as EnviromentTouching turns a pointer into a ray.
namespace UnityEngine
{
    public static class CameraRays
    {
        public const float fieldOfView = 60f;

        public static Ray ScreenPointToRay(this Camera camera, Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (2f * position.x / Screen.width - 1f) * tan * Screen.width / Screen.height;
            float y = (2f * position.y / Screen.height - 1f) * tan;
            Transform t = camera.transform;
            return new Ray(t.position, t.rotation * new Vector3(x, y, 1f));
        }
    }
}
