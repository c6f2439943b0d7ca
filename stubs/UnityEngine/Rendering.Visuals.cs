// Stand-in for the engine's rendering side as the visual scripts use it: Shader (property ids and
// global values), Material (keeps its properties), Renderer (materials; visible while enabled and
// active), Light, Camera (main), Texture2D's pixels with alpha, Sprite's rect of its texture,
// Gizmos and GUI (editor and debug drawing: nothing is drawn). UnityException is what an unreadable
// texture would throw; every texture here is readable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(PropertyToID(name), out var v) ? (float)v : 0f; }
        public static Color GetGlobalColor(string name) { return globals.TryGetValue(PropertyToID(name), out var v) ? (Color)v : default(Color); }
    }

    public partial class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        public Shader shader;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int id, Color value) { properties[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int id, float value) { properties[id] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int id, Vector4 value) { properties[id] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(Shader.PropertyToID(name), out var v) ? (Color)v : default(Color); }
        public float GetFloat(string name) { return properties.TryGetValue(Shader.PropertyToID(name), out var v) ? (float)v : 0f; }
        public Vector4 GetVector(string name) { return properties.TryGetValue(Shader.PropertyToID(name), out var v) ? (Vector4)v : default(Vector4); }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        bool instanced;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; instanced = false; }
        }

        /// <summary>The renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) { sharedMaterials = sharedMaterials.ToArray(); sharedMaterials[0] = new Material(sharedMaterials[0]); }
                instanced = true;
                return sharedMaterial;
            }
        }

        /// <summary>
        /// Only the enabled flag and the object's active state count here, whereas Unity's
        /// isVisible is true only while some camera is rendering the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Light : Behaviour { }

    public partial class Camera
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public class Texture : Object { }

    public partial class Texture2D
    {
        /// <summary>The alpha of each pixel, once one is set; until then the texture is opaque.</summary>
        byte[] alpha;

        /// <summary>Outside the texture the edge pixel is read (clamp).</summary>
        public Color GetPixel(int x, int y)
        {
            // The coordinates are always clamped here, whatever the texture's wrap mode, whereas
            // Unity's GetPixel clamps or repeats them by that mode.
            int i = Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
            return new Color32(pixels[3 * i], pixels[3 * i + 1], pixels[3 * i + 2], alpha == null ? (byte)255 : alpha[i]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = y * width + x;
            Color32 c = color;
            pixels[3 * i] = c.r; pixels[3 * i + 1] = c.g; pixels[3 * i + 2] = c.b;
            if (alpha == null) alpha = new byte[width * height];
            alpha[i] = c.a;
        }
    }

    public partial class Sprite
    {
        public Rect textureRect { get; private set; }
        public Vector4 border { get; private set; }
    }

    public static partial class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        /// <summary>
        /// Gives back the text it was passed, so no typing ever changes it, whereas Unity's returns
        /// the text as the user has edited it.
        /// </summary>
        public static string TextArea(Rect position, string text) { return text; }
    }
}
