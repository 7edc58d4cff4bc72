// Stand-in for the Unity engine's player loop and its global services (Time, Input, Screen,
// Application, QualitySettings, Debug, GUI). Not Unity's code: Engine is a stand-in-only class
// through which the host runs frames, builds scenes and counts script exceptions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invoke { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Terrain terrain;
        internal static bool inFrame;
        static bool loading;
        static string pendingScene;
        static double fixedTime;

        public const float FrameTime = 1f / 60f;
        public static int ExceptionCount { get; private set; }
        public static string SceneName { get; private set; }
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static void RequestScene(string name) => pendingScene = name;

        public static void Report(Exception e)
        {
            ExceptionCount++;
            Console.Error.WriteLine(e);
        }

        // Every object goes, then the registered scene is built and woken as one whole.
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            ClearObjects();
            SceneName = name;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (MonoBehaviour b in behaviours.ToList())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Activate(b);
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * FrameTime;
            Time.deltaTime = FrameTime;
            Input.current = Input.pending;
            Input.pending = new List<Touch>();
            inFrame = true;

            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Dispatch("FixedUpdate");
                foreach (Rigidbody r in rigidbodies.ToArray())
                    if (!r.destroyed && r.gameObject.activeInHierarchy) r.Step(Time.fixedDeltaTime);
                Time.deltaTime = FrameTime;
            }
            Dispatch("Update");
            RunCoroutines();
            RunInvokes();
            GUI.labels.Clear();
            // OnGUI is sent once per frame and GUI.Label only records its text, whereas Unity
            // calls OnGUI for several events each frame and draws the label.
            Dispatch("OnGUI");
            ProcessDestroys();

            inFrame = false;
            Input.current = new List<Touch>();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        public static void Clear()
        {
            ClearObjects();
            SceneName = null;
            pendingScene = null;
            fixedTime = 0;
            Time.frameCount = 0;
            Time.time = 0;
            Input.current = new List<Touch>();
            Input.pending = new List<Touch>();
            GUI.labels.Clear();
            ExceptionCount = 0;
            Screen.width = 1920;
            PlayerPrefs.Unload();
        }

        static void ClearObjects()
        {
            foreach (GameObject o in objects) MarkDestroyed(o);
            objects.Clear();
            behaviours.Clear();
            rigidbodies.Clear();
            colliders.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            terrain = null;
        }

        static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.destroyed || b.started || !b.awoken || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    any = true;
                    b.Send("Start");
                }
            } while (any);
        }

        static void Dispatch(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) b.Send(message);
        }

        internal static void Resume(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext())
                {
                    c.wakeTime = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
                    c.frame = Time.frameCount;
                    return;
                }
            }
            catch (Exception e) { Report(e); }
            c.owner = null;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner != null && c.frame < Time.frameCount && Time.time >= c.wakeTime - 1e-4f) Resume(c);
            coroutines.RemoveAll(c => c.owner == null);
        }

        static void RunInvokes()
        {
            foreach (Invoke i in invokes.ToArray())
            {
                if (i.owner == null || !invokes.Contains(i) || Time.time < i.due - 1e-4f || !i.owner.gameObject.activeInHierarchy) continue;
                i.due += i.rate;
                try { MonoBehaviour.FindMethod(i.owner.GetType(), i.method).Invoke(i.owner, null); }
                catch (System.Reflection.TargetInvocationException e) { Report(e.InnerException); }
            }
            invokes.RemoveAll(i => i.owner == null);
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (loading) return;
            if (!b.awoken)
            {
                b.awoken = true;
                b.Send("Awake");
            }
            if (b.enabled && !b.destroyed) b.Send("OnEnable");
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        internal static Component Add(GameObject go, Type type, bool activate)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is Rigidbody r) rigidbodies.Add(r);
            if (c is Collider col) colliders.Add(col);
            if (c is Terrain t && terrain is null) terrain = t;
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (activate && go.activeInHierarchy) Activate(b);
            }
            return c;
        }

        /// <summary>
        /// Deactivation stops the subtree's coroutines but sends no OnDisable, which Unity sends to
        /// each enabled behaviour that goes inactive.
        /// </summary>
        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            List<GameObject> subtree = Subtree(go);
            bool[] before = subtree.Select(o => o.activeInHierarchy).ToArray();
            go.active = value;
            for (int i = 0; i < subtree.Count; i++)
            {
                bool after = subtree[i].activeInHierarchy;
                foreach (MonoBehaviour b in subtree[i].components.OfType<MonoBehaviour>().ToList())
                {
                    if (!before[i] && after) Activate(b);
                    else if (before[i] && !after)
                        foreach (Coroutine c in coroutines.Where(c => c.owner == b)) c.owner = null;
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((obj, Time.time + t));
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        /// <summary>
        /// Destroyed objects and components are only marked and dropped from the lists; no
        /// OnDisable or OnDestroy message is sent, unlike Unity.
        /// </summary>
        static void ProcessDestroys()
        {
            var due = destroys.Where(d => Time.time >= d.time - 1e-4f).ToList();
            if (due.Count == 0) return;
            destroys.RemoveAll(d => due.Contains(d));
            foreach (var (obj, _) in due)
            {
                if (obj is GameObject go)
                {
                    go.transform.SetParent(null, false);
                    foreach (GameObject o in Subtree(go)) MarkDestroyed(o);
                }
                else if (obj is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            rigidbodies.RemoveAll(r => r.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            foreach (Coroutine c in coroutines.Where(c => c.owner != null && c.owner.destroyed)) c.owner = null;
            invokes.RemoveAll(i => i.owner.destroyed);
            if (terrain != null && terrain.destroyed) terrain = null;
        }

        // Copies a whole hierarchy with its components and public fields; references into the
        // copied hierarchy point at the copy, others stay shared.
        internal static T Copy<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> copies = new List<GameObject>();
            foreach (GameObject s in Subtree(source))
            {
                GameObject d = new GameObject(s.name, s.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                { tag = s.tag, layer = s.layer, active = s.active };
                copies.Add(d);
                map[s] = d;
                map[s.transform] = d.transform;
                if (s != source) d.transform.SetParent((Transform)map[s.transform.parent], false);
                d.transform.localPosition = s.transform.localPosition;
                d.transform.localRotation = s.transform.localRotation;
                d.transform.localScale = s.transform.localScale;
                if (s.transform is RectTransform rs) ((RectTransform)d.transform).sizeDelta = rs.sizeDelta;
                foreach (Component c in s.components.Where(c => !(c is Transform)))
                    map[c] = Add(d, c.GetType(), false);
            }
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component src) || src is Transform) continue;
                // Every public instance field is copied, arrays by shallow clone and other
                // references such as lists shared, whereas Unity copies serialized fields, private
                // ones marked for serialization included, and gives serialized lists their own
                // copies.
                for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, Remap(f.GetValue(src), map));
                if (src is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            GameObject root = copies[0];
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            foreach (GameObject d in copies)
                if (d.activeInHierarchy)
                    foreach (MonoBehaviour b in d.components.OfType<MonoBehaviour>().ToList()) Activate(b);
            return (T)map[original];
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (!(value is Array array)) return value;
            Array result = (Array)array.Clone();
            for (int i = 0; i < result.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
            return result;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// A fixed value, not a smoothed average of recent frame times as in Unity.
        /// </summary>
        public static float smoothDeltaTime => Engine.FrameTime;
        /// <summary>
        /// Fixed at 0.02 with no setter, whereas in Unity fixedDeltaTime can be assigned.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> current = new List<Touch>();
        internal static List<Touch> pending = new List<Touch>();
        // Between frames (a button's click) the touches queued for the next frame are the ones seen.
        static List<Touch> Seen => Engine.inFrame ? current : pending;
        public static int touchCount => Seen.Count;
        public static Touch GetTouch(int index) => Seen[index];
        public static void QueueTouch(Touch touch) => pending.Add(touch);
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        /// <summary>
        /// Always 1920 by 1080 whatever SetResolution stored, while Unity reports the display's
        /// current mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Only width is kept; height and fullscreen are ignored, unlike Unity, which applies all
        /// three.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width < 1 || height < 1) return;
            Screen.width = width;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Writes the address to the console instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class QualitySettings
    {
        static int level;
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Writes to standard output just like Log, not as an error entry as Unity does.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();
        public static IReadOnlyList<string> Labels => labels;
        public static void Label(Rect position, string text) => labels.Add(text);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are discarded, whereas Unity's attribute keeps them in readonly fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
