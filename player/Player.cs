using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GamePlayer
{
    /// <summary>
    /// The Unity player's part: builds the named scene (SceneSetup classes), runs frames and applies
    /// the typed commands: frames N, touch X Y, move X Y, release, key NAME, call OBJECT.METHOD [ARGS],
    /// scene NAME, quit.
    /// </summary>
    public static class Player
    {
        public static readonly string[] SceneNames = { "menu", "game" };

        /// <summary>Clears what a run left and builds the scene.</summary>
        public static void Start(string scene)
        {
            Engine.Reset();
            SceneManager.BuildOrder = SceneNames;
            SceneManager.Builder = SceneSetup.Build;
            SceneManager.Load(scene);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Application.quitRequested; i++)
            {
                Engine.Frame();
                Input.EndFrame();
            }
        }

        /// <summary>Runs one typed command; false on quit.</summary>
        public static bool Execute(string line)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line.Trim());
            switch (w[0])
            {
                case "frames": Frames(int.Parse(w[1])); break;
                case "touch": Input.PointerDown(new Vector2(F(w[1]), F(w[2]))); Frames(1); break;
                case "move": Input.PointerMove(new Vector2(F(w[1]), F(w[2]))); Frames(1); break;
                case "release": Input.PointerUp(); Frames(1); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frames(1); break;
                case "call": Call(w[1], w.Skip(2).ToArray()); break;
                case "scene": SceneManager.LoadScene(w[1]); Frames(1); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command " + w[0]); break;
            }
            return true;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>What a scene's button or event does: a public method of a component on the named GameObject.</summary>
        public static object Call(string target, params string[] args)
        {
            int dot = target.LastIndexOf('.');
            string objectName = target.Substring(0, dot), method = target.Substring(dot + 1);
            var go = Engine.AllGameObjects().FirstOrDefault(g => g.name == objectName);
            if (go == null) { Console.WriteLine("no object " + objectName); return null; }
            foreach (var c in go.GetComponents<Component>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == method && m.GetParameters().Length == args.Length))
                {
                    var ps = m.GetParameters();
                    var values = new object[args.Length];
                    // An overload whose arguments don't convert is not the one meant.
                    try { for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType); }
                    catch (Exception) { continue; }
                    object result;
                    // As in the engine, an exception in a handler is logged and the game goes on.
                    try { result = m.Invoke(c, values); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
                    if (m.ReturnType != typeof(void)) Console.WriteLine("= " + result);
                    return result;
                }
            Console.WriteLine("no method " + method + " on " + objectName);
            return null;
        }

        static object Convert(string s, Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(string)) return s;
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One part of a scene, built in code: the GameObjects a scene file would hold, with their references
    /// and settings. Each area of the game adds its own SceneSetup; Scenes names the scenes it belongs to.
    /// </summary>
    public abstract class SceneSetup
    {
        public abstract string[] Scenes { get; }
        public abstract void Build();

        /// <summary>Builds every part of the named scene, in the order of the parts' Order.</summary>
        public static void Build(string scene)
        {
            var parts = typeof(SceneSetup).Assembly.GetTypes()
                .Where(t => typeof(SceneSetup).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (SceneSetup)Activator.CreateInstance(t))
                .Where(p => p.Scenes.Contains(scene))
                .OrderBy(p => p.Order).ThenBy(p => p.GetType().Name);
            foreach (var part in parts) part.Build();
        }

        public virtual int Order { get { return 0; } }
    }
}
