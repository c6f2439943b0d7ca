// Stand-in for the engine's rendering side as the ring uses it: Material (a named object), Renderer
// (its materials; visible while enabled), the main camera (the enabled one tagged MainCamera), and a
// legacy animation state's normalised time (its time over its length). Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
    }

    public partial class Camera
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public static class AnimationStateTimes
    {
        extension(AnimationState state)
        {
            public float normalizedTime
            {
                get { return state.time / state.length; }
                set { state.time = value * state.length; }
            }
        }
    }
}
