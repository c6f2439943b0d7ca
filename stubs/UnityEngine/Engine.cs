// Stand-in for the engine's player loop: keeps the scene's objects, calls the MonoBehaviour
// messages by name, runs coroutines and Invoke calls, and destroys objects at the end of a frame.
// The player (player/) calls Frame() once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Called after each frame's LateUpdate, before the end of frame: the animation step.</summary>
        public static event Action AfterLateUpdate;

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        public static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToList(); }

        public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null); }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToList())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
            return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }

        public static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message by name on a target, if it has it; an exception is logged as the engine does.</summary>
        public static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static List<GameObject> building;
        internal static bool IsBuilding { get { return building != null; } }

        /// <summary>While a scene is built its objects wait; then each is woken in the order made, as a loaded scene is.</summary>
        internal static void Build(Action builder)
        {
            building = new List<GameObject>();
            try { builder(); }
            finally
            {
                var made = building;
                building = null;
                foreach (var go in made.Where(g => !g.destroyed && g.activeInHierarchy)) Activated(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (building != null) { if (!building.Contains(c.gameObject)) building.Add(c.gameObject); return; }
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            if (awoken.Add(c)) Call(c, "Awake");
            if (!c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Enable(Behaviour b)
        {
            if (awoken.Add(b)) Call(b, "Awake");
            Call(b, "OnEnable");
        }

        internal static void Activated(GameObject go)
        {
            if (building != null) { if (!building.Contains(go)) building.Add(go); return; }
            foreach (var c in go.components.ToList()) Activate(c);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (c.enabled) Call(c, "OnDisable");
                coroutines.RemoveAll(r => r.owner == c);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Hierarchy(go).Reverse().ToList())
                {
                    bool active = g.activeInHierarchy;
                    foreach (var c in g.components.ToList()) DestroyComponent(c, active);
                    g.destroyed = true;
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                gameObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else
            {
                Call(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled) Call(mb, "OnDisable");
                if (awoken.Contains(mb)) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                coroutines.RemoveAll(r => r.owner == mb);
                invokes.RemoveAll(i => i.target == mb);
            }
            c.destroyed = true;
        }

        /// <summary>Runs one frame: Start, FixedUpdate, Invoke calls, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (var b in Live())
                if (!started.Contains(b)) { started.Add(b); Call(b, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var b in Live()) Call(b, "FixedUpdate");
            }
            RunInvokes();
            foreach (var b in Live()) if (started.Contains(b)) Call(b, "Update");
            RunCoroutines(false);
            foreach (var b in Live()) if (started.Contains(b)) Call(b, "LateUpdate");
            AfterLateUpdate?.Invoke();
            RunCoroutines(true);
            foreach (var entry in toDestroy.Where(e => e.Value <= Time.time).ToList())
            {
                toDestroy.Remove(entry);
                DestroyNow(entry.Key);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return behaviours.ToList().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        /// <summary>A new start of the player: every object, coroutine and Invoke call is gone.</summary>
        public static void Reset()
        {
            foreach (var root in Roots().ToList()) DestroyNow(root);
            gameObjects.Clear(); behaviours.Clear(); awoken.Clear(); started.Clear();
            coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
            Time.timeScale = 1f;
            Application.quitRequested = false;
            Input.Clear();
            SceneManagement.SceneManager.Unload();
        }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad (a scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (var root in Roots().Where(g => !g.dontDestroy).ToList()) DestroyNow(root);
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string method)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner).ToList())
                if ((co == null && routine == null && method == null) || c == co || c.stack.Contains(routine)
                    || (method != null && c.stack.Last().GetType().Name.Contains("<" + method + ">")))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.startFrame == Time.frameCount && !(co.waiting is WaitForEndOfFrame)) continue;
                if ((co.waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (Ready(co.waiting)) Step(co);
            }
        }

        static bool Ready(object w)
        {
            switch (w)
            {
                case null: return true;
                case WaitForSeconds s: return Time.time >= s.until;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= r.until;
                case Coroutine c: return c.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation a: return a.isDone;
                // WaitForFixedUpdate falls to this default in this stub, so such a coroutine
                // resumes in the coroutine pass after Update of a later frame, whether or not a
                // fixed step ran; Unity resumes it after the FixedUpdate calls of a fixed step.
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.startFrame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSecondsRealtime r) r.until = Time.realtimeSinceStartup + r.seconds;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds s) s.until = Time.time + s.seconds;
                co.waiting = y;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
                if (!i.target.destroyed && i.target.isActiveAndEnabled) Call(i.target, i.method);
            }
        }

        // Instantiate

        /// <summary>Clones an object as Instantiate does: a new instance of each component with its serialized fields copied,
        /// references inside the cloned hierarchy pointing at the clones.</summary>
        internal static Object Clone(Object original, Action<Transform> place)
        {
            if (original is Component comp)
            {
                var go = (GameObject)Clone(comp.gameObject, place);
                return go.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (original is GameObject src)
            {
                var map = new Dictionary<object, object>();
                var clone = CloneTree(src, null, map);
                clone.name = src.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                place?.Invoke(clone.transform);
                if (place == null) { clone.transform.localPosition = src.transform.localPosition; clone.transform.localRotation = src.transform.localRotation; }
                foreach (var g in Hierarchy(clone).Where(g => g.activeInHierarchy).ToList()) Activated(g);
                return clone;
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject) { Call(copy, "Awake"); Call(copy, "OnEnable"); }
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfFlag = false;
            if (src.transform is RectTransform srt)
            {
                var rt = (RectTransform)go.AddComponent<RectTransform>();
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot; rt.anchoredPosition = srt.anchoredPosition;
            }
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.attachedTo = go;
                go.components.Add(nc);
                if (nc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            go.activeSelfFlag = src.activeSelfFlag;
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Engine).Assembly) continue;
                    if (!Serialized(f) && !(from is Behaviour && f.DeclaringType == typeof(Behaviour))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsStatic) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Engine).Assembly;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object || v is string || v.GetType().IsValueType || v is Delegate) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && v.GetType().GetConstructor(Type.EmptyTypes) != null && !(v is IDictionary))
            {
                var copy = Activator.CreateInstance(v.GetType());
                CopyFields(v, copy, map);
                return copy;
            }
            // A dictionary, or an object of a class not marked [Serializable], reaches here in
            // this stub and the same instance is shared by clone and original; Unity does not
            // serialize such fields, so its clone keeps what its own field initializer gave.
            return v;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool done;
        internal int startFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds, until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float seconds, until;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports fractional progress while loading, and a scene
        /// load held by allowSceneActivation stops at 0.9.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
