// Stand-in for the engine members the shield and flash use: playing a ParticleSystem, global shader
// textures and colours by property id, and the TrailRenderer (a renderer turned on and off).
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public partial class Shader
    {
        public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }

        public static void SetGlobalColor(int id, Color value) { globals[id] = value; }
    }

    public class TrailRenderer : Renderer
    {
    }
}
