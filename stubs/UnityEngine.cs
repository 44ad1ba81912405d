// Stand-in for the Unity engine (namespace UnityEngine): objects, components, the lifecycle of
// scripts, coroutines, time, input, screen, application and resources. It renders nothing; it
// holds only what the game's scripts call, and EngineHost is how a host program runs a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics the part of the Unity API that the game calls. Objects compare equal to null once
    /// they are destroyed, and each GameObject owns its components, with its transform always
    /// first. The internal Engine class keeps the live components, the coroutines and the timed
    /// destructions. A host drives everything through EngineHost: Load switches on a scene that was
    /// built inactive, and each Step runs Start, physics, Update, coroutines and due destruction in
    /// that order, then clears the one-frame input. Cloning copies serialized fields and points
    /// references into the copied tree.
    /// </summary>
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return alive(a) ? alive(b) && ReferenceEquals(a, b) : !alive(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return alive(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Vector3 local = original.transform.parent == null ? original.transform.position : original.transform.position - original.transform.parent.position;
            return Engine.clone(original, parent, parent == null ? local : parent.position + local);
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject go = Engine.clone(original, parent, position);
            go.transform.rotation = rotation;
            return go;
        }
        public static T[] FindObjectsOfType<T>() where T : Component { return Engine.live.OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray(); }
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (alive(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        bool active = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }

        /// <summary>A Transform type among the components (RectTransform) becomes the object's transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)AddComponent(tt);
            foreach (Type t in components.Where(t => t != tt)) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable message is ever sent when the object turns on or
        /// off; only the first Awake and the dropping of coroutines happen here.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.awakeTree(this);
            if (was && !activeInHierarchy) Engine.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return Engine.tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.live.Add(c);
            if (transform != null && activeInHierarchy) Engine.awake(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; the rest runs frame by frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Only a yielded WaitForSeconds delays a coroutine here; any other yielded value, a
            // Coroutine included, resumes it on the next frame, whereas Unity waits for a yielded
            // Coroutine to finish.
            Coroutine co = new Coroutine { owner = this, routine = routine };
            if (Engine.advance(co)) Engine.coroutines.Add(co);
            return co;
        }

        public void StopAllCoroutines() { Engine.coroutines.RemoveAll(co => co.owner == this); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Vector3 pos;
        Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>World position; moving a transform moves its children with it.</summary>
        public Vector3 position
        {
            get { return pos; }
            set { Vector3 d = value - pos; pos = value; foreach (Transform c in children) c.position += d; }
        }
        public Transform parent
        {
            get { return par; }
            set { if (par != null) par.children.Remove(this); par = value; if (value != null) value.children.Add(this); }
        }
        public Vector3 lossyScale { get { return par == null ? localScale : Vector3.Scale(par.lossyScale, localScale); } }
    }

    public class RectTransform : Transform { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        /// <summary>
        /// Always treats the camera as orthographic and unrotated and ignores p.z, returning the
        /// camera's own z; Unity uses p.z as the distance from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        internal static float time;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        /// <summary>From 0 to 1, both included.</summary>
        public static float value { get { return rng.Next(int.MaxValue) / (float)(int.MaxValue - 1); } }
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + value * (max - min); }
    }

    public static class Mathf
    {
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Clamp(float v, float min, float max) { return Math.Max(min, Math.Min(max, v)); }
    }

    public enum KeyCode { Escape }
    public enum TouchPhase { Began }
    public struct Touch { public TouchPhase phase; public Vector2 position; public int fingerId; }

    /// <summary>The host sets the pointer and keys before a frame; the edges last one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        /// <summary>
        /// Always 0 here, and GetTouch returns an empty Touch, so no touch ever arrives; Unity
        /// reports the real touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && EngineHost.mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.mouseUp; }
        public static Touch GetTouch(int index) { return new Touch(); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width = 540;
        public static int height = 960;
        public static int sleepTimeout;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        static string data;
        /// <summary>
        /// Fixed here: the platform is always LinuxPlayer and isEditor is always false, whatever
        /// machine runs the code.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        /// <summary>A folder beside the program, made on first use; a test may point it elsewhere.</summary>
        public static string dataPath
        {
            get { if (data == null) dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); return data; }
            set { data = value; Directory.CreateDirectory(value); }
        }
        /// <summary>
        /// The same folder as dataPath here, whereas Unity gives a separate per-user folder.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
        public static void OpenURL(string url) { Console.WriteLine("open " + url); }
        /// <summary>
        /// Does not end the program as Unity's player does; it only sends OnApplicationQuit to the
        /// active scripts and sets EngineHost.quitting for the host to act on.
        /// </summary>
        public static void Quit()
        {
            Engine.broadcast("OnApplicationQuit");
            EngineHost.quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("ERROR " + message); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Text files in the Resources folder beside the program; anything else is missing art and gives null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json also sets properties and reads dictionaries, while Unity's JsonUtility
        /// fills only serializable fields.
        /// </summary>
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, whereas Unity sets it to false when
        /// the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class Renderer : Component
    {
        /// <summary>A unit sprite scaled by its transform.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public Color color = Color.white;
        public MainModule main { get { return new MainModule { system = this }; } }
        public struct MainModule
        {
            internal ParticleSystem system;
            public Color startColor { get { return system.color; } set { system.color = value; } }
        }
    }

    /// <summary>The engine's own bookkeeping: live components, coroutines, destruction and messages.</summary>
    internal static class Engine
    {
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static int frame;
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal static IEnumerable<GameObject> tree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToList())
                foreach (GameObject g in tree(c.gameObject)) yield return g;
        }

        /// <summary>Calls a message on a script, found on its class or a base class, private or not.</summary>
        internal static void send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour) || c.destroyed) return;
            string key = c.GetType().FullName + "." + message;
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                messages[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void awake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.awoken) return;
            b.awoken = true;
            send(b, "Awake");
        }

        internal static void awakeTree(GameObject go)
        {
            foreach (GameObject g in tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in g.components.ToList()) awake(c);
        }

        internal static void broadcast(string message, params object[] args)
        {
            foreach (Component c in live.ToList())
                if (c.gameObject.activeInHierarchy) send(c, message, args);
        }

        /// <summary>A coroutine steps to its next yield; false when it has finished or failed, which is logged.</summary>
        internal static bool advance(Coroutine co)
        {
            try { if (!co.routine.MoveNext()) return false; }
            catch (Exception e) { Debug.LogError(e); return false; }
            WaitForSeconds w = co.routine.Current as WaitForSeconds;
            co.resumeAt = Time.time + (w == null ? 0f : w.seconds);
            co.frame = frame;
            return true;
        }

        internal static void runCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (co.frame < frame && Time.time >= co.resumeAt && !advance(co)) coroutines.Remove(co);
            }
        }

        internal static void destroyDue()
        {
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                if (d.Key is GameObject) destroyObject((GameObject)d.Key);
                else if (d.Key is Component) destroyComponent((Component)d.Key);
            }
        }

        static void destroyObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (GameObject g in tree(go).Reverse().ToList())
            {
                foreach (Component c in g.components) destroyComponent(c);
                g.destroyed = true;
            }
            go.transform.parent = null;
        }

        static void destroyComponent(Component c)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken) send(c, "OnDestroy");
            c.destroyed = true;
            live.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
        }

        /// <summary>
        /// Copies an object with its children and components. Serialized fields (public or
        /// SerializeField) are copied; references into the original point at their copies, and
        /// serializable classes are copied by value, as Unity does.
        /// </summary>
        internal static GameObject clone(GameObject original, Transform parent, Vector3 position)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = copyTree(original, null, map);
            foreach (KeyValuePair<object, object> p in map.ToList())
                if (p.Key is Component) copyFields(p.Key, p.Value, p.Key.GetType(), map);
            copy.transform.position = position;
            copy.transform.parent = parent;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>The copy is built inactive, so that no Awake runs before its fields are set.</summary>
        static GameObject copyTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name, original.transform.GetType());
            copy.SetActive(false);
            copy.tag = original.tag;
            copy.transform.position = original.transform.position;
            copy.transform.parent = parent;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in original.transform.children) copyTree(child.gameObject, copy.transform, map);
            if (parent != null) copy.SetActive(original.activeSelf);
            return copy;
        }

        static void copyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized)
                        f.SetValue(to, copyValue(f.GetValue(from), map));
                }
        }

        static object copyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(copyValue(a.GetValue(i), map), i);
                return a;
            }
            if (!v.GetType().IsSerializable) return v;
            object copy = Activator.CreateInstance(v.GetType(), true);
            copyFields(v, copy, v.GetType(), map);
            return copy;
        }
    }

    /// <summary>What a host program needs to run a scene: switch it on, step frames, feed input, pause and quit.</summary>
    public static class EngineHost
    {
        public static bool quitting;
        public static bool mouseHeld, mouseUp;
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Switches on a scene that was built inactive: Awake runs, then OnApplicationPause(false).</summary>
        public static void Load(GameObject scene)
        {
            scene.SetActive(true);
            Engine.broadcast("OnApplicationPause", false);
        }

        /// <summary>One frame of dt seconds: Start, physics, Update, coroutines, then due destruction.</summary>
        public static void Step(float dt)
        {
            Engine.frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            List<Behaviour> scripts = Engine.live.OfType<MonoBehaviour>().Cast<Behaviour>().ToList();
            foreach (Behaviour b in scripts)
                if (running(b) && !b.started) { b.started = true; Engine.send(b, "Start"); }
            Physics2D.step(dt);
            foreach (Behaviour b in scripts)
                if (running(b) && b.started) Engine.send(b, "Update");
            Engine.runCoroutines();
            Engine.destroyDue();
            mouseUp = false;
            keysDown.Clear();
        }

        static bool running(Behaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

        public static void Pause(bool pause) { Engine.broadcast("OnApplicationPause", pause); }

        /// <summary>Forgets every object, so that a new scene can be built in the same process.</summary>
        public static void Reset()
        {
            Engine.live.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Physics2D.contacts.Clear();
            quitting = mouseHeld = mouseUp = false;
            keysDown.Clear();
        }

        /// <summary>Every live object of the scene, for a host that finds buttons and texts by name.</summary>
        public static IEnumerable<T> FindAll<T>() { return Engine.live.OfType<T>(); }
    }
}
