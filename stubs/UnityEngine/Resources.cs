// Stand-in for the engine's Resources: assets are JSON files under Resources/ beside the game's
// assembly (src/Resources, copied to the output). A ScriptableObject is a new instance filled from
// its JSON; a TextAsset is the file's text. Other asset kinds (art, clips, prefabs) are blank placeholders.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The folder the assets are read from.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string Find(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".bytes", "" })
            {
                string p = Path.Combine(Root, path + ext);
                if (File.Exists(p)) return p;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string file = Find(path);
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type)) type = ScriptType(file, type);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (file == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return Placeholder(path, type);
        }

        /// <summary>An asset of a derived class names it in "m_Script" (as a Unity asset names its script).</summary>
        static Type ScriptType(string file, Type type)
        {
            var script = (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))["m_Script"];
            if (script == null) return type;
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == script && type.IsAssignableFrom(t)) ?? type;
        }

        /// <summary>Missing art: a blank object of the asked kind, named after its path.</summary>
        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(GameObject)) { var go = new GameObject(Path.GetFileName(path)); go.SetActive(false); return go; }
            if (typeof(Component).IsAssignableFrom(type)) { var go = new GameObject(Path.GetFileName(path)); go.SetActive(false); return go.AddComponent(type); }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var o = (Object)Activator.CreateInstance(type);
            o.name = Path.GetFileName(path);
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
