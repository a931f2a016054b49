// Stand-in for Unity's player loop: scene loading, frames, Unity's messages, coroutines and
// Destroy. Engine is not part of Unity: the stand-in player and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        internal static bool loading;
        static List<Routine> routines = new List<Routine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public int frame;
        }

        /// <summary>Clears everything, runs build with Awake held back, then wakes every active component.</summary>
        public static void LoadScene(Action build)
        {
            foreach (GameObject o in objects) o.destroyed = true;
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            Physics.contacts.Clear();
            Time.time = 0;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject o in objects.ToArray())
                AwakeTree(o);
        }

        /// <summary>Marks an object as an asset: outside the scene, never found, updated or hit, only cloned.</summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            GameObjectOf(obj).asset = true;
            return obj;
        }

        /// <summary>Every live object of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => o.Live).ToArray();

        public static IEnumerable<T> All<T>() where T : class =>
            Objects.SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>Runs one frame: Start, Update, coroutines, animators, physics, then Destroys and input reset.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            foreach (MonoBehaviour b in All<MonoBehaviour>())
            {
                if (b.started || !b.enabled || !b.gameObject.Live) continue;
                b.started = true;
                Call(b, "Start", false, null);
            }
            foreach (MonoBehaviour b in All<MonoBehaviour>())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.Live) Call(b, "Update", false, null);
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.destroyed || !r.owner.gameObject.Live) routines.Remove(r);
                else if (r.frame != Time.frameCount && Time.time >= r.wakeAt && !Step(r)) routines.Remove(r);
            }
            foreach (Animator a in All<Animator>())
                if (a.enabled) a.Advance(dt);
            Physics.Step(dt);
            foreach (Object o in doomed.ToArray())
                Kill(o);
            doomed.Clear();
            Input.EndFrame();
        }

        static void Kill(Object o)
        {
            if (o is Component c && o is not Transform)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject go = GameObjectOf(o);
            if (go.destroyed) return;
            go.transform.SetParent(null, false);
            KillTree(go);
        }

        static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

        static void KillTree(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform) KillTree(child.gameObject);
        }

        internal static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? at) where T : Object
        {
            GameObject src = GameObjectOf(original);
            GameObject copy = CopyTree(src);
            copy.name = src.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (at.HasValue)
            {
                copy.transform.position = at.Value.pos;
                copy.transform.rotation = at.Value.rot;
            }
            if (!loading) AwakeTree(copy);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.components[src.components.IndexOf((Component)(Object)original)];
        }

        static GameObject CopyTree(GameObject src)
        {
            var go = new GameObject(src);
            foreach (Component c in src.components) c.CloneFor(go);
            foreach (Transform child in src.transform)
                CopyTree(child.gameObject).transform.SetParent(go.transform, false);
            return go;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (loading || !go.Live) return;
            foreach (Component c in go.components.ToArray()) Awake(c);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake", false, null);
        }

        /// <summary>SendMessage: every script of an active object with a method of that name gets it.</summary>
        internal static void Send(GameObject go, string name, bool hasArg, object arg, bool logMissing = true)
        {
            if (!go.Live) return;
            bool any = false;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                any |= Call(b, name, hasArg, arg);
            if (!any && logMissing) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Calls the method of that name, of any visibility, declared on the script's class or the nearest base class.</summary>
        static bool Call(Component c, string name, bool hasArg, object arg)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { hasArg ? arg : null };
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body, frame = Time.frameCount };
            if (Step(r)) routines.Add(r);
        }

        /// <summary>Runs the coroutine to its next yield; as in Unity, an exception is logged and ends it.</summary>
        static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            r.frame = Time.frameCount;
            r.wakeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum KeyCode { Space, Tab, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>Input as the stand-in player or a test sets it for the coming frame; it is reset after the frame.</summary>
    public static class Input
    {
        static List<Touch> touches = new List<Touch>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseDown;

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static Vector3 mousePosition { get; private set; }

        /// <summary>Stand-in: the key goes down in the coming frame and up in the one after.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        /// <summary>Stand-in: one touch for the coming frame.</summary>
        public static void SetTouch(Touch touch) => touches.Add(touch);

        /// <summary>Stand-in: a left click at a screen point in the coming frame.</summary>
        public static void Click(Vector3 position)
        {
            mousePosition = position;
            mouseDown = true;
        }

        internal static void EndFrame()
        {
            up = down;
            down = new HashSet<KeyCode>();
            touches.Clear();
            mouseDown = false;
        }
    }
}
