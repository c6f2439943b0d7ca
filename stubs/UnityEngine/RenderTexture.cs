// Stand-in for the engine's RenderTexture and Graphics.Blit, RuntimeAnimatorController and
// Animator.runtimeAnimatorController, and Material's texture and keyword setters as the menu scripts
// use them. Nothing is drawn: a blit counts the passes made into its target; Release marks it released.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public readonly int width, height, depth;
        public int blits;
        public bool released;

        public void Release() { released = true; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height; this.depth = depth;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            dest.blits++;
        }
    }

    public class RuntimeAnimatorController : Object { }

    public partial class Animator
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public partial class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public string[] shaderKeywords = new string[0];

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }
    }
}
