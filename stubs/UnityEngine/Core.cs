// Stand-in for the Unity engine, not Unity itself: objects, components, transforms, messages,
// coroutines, input, the loaded scene and the frame loop that the console host in play/ drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Copies the object with its components and children under parent, keeping its local pose;
        /// references inside the copy point into the copy, anything else (assets) is shared.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, parent, map);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is object value && map.TryGetValue(value, out object to)) f.SetValue(c, to);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                var k = (Component)c.MemberwiseClone();
                k.Copied();
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform.children.ToList()) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>A GameObject goes with its children at the end of the frame; a component is removed then.</summary>
        public static void Destroy(Object obj) => Engine.destroys.Add(obj);
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Of the component types only RectTransform is taken: it becomes the transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.roots.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake, and OnEnable for an active object, inside AddComponent; this stub
            // calls neither, and the next frame sends OnEnable and then Start together, with no
            // Awake ever sent.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Unity sends OnDisable or OnEnable to the object's behaviours when SetActive changes the
        /// state; this stub only sets the flag, and an inactive object drops out of Engine.Objects
        /// along with its children.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(g => g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        internal virtual void Copied() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Here enabled is a plain field: Unity calls OnEnable or OnDisable when it changes, while
        /// this stub does not, and a disabled MonoBehaviour only misses that frame's messages.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; it resumes after a WaitForSeconds or next frame.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Timer { owner = this, routine = routine });

        public void Invoke(string methodName, float time) =>
            Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Time.time + time });
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get => p;
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                (p?.children ?? Engine.roots).Remove(this);
                p = value;
                (p?.children ?? Engine.roots).Add(this);
                SetPositionAndRotation(pos, rot);
            }
        }

        public Vector3 position
        {
            get => p == null ? localPosition : p.position + p.rotation * localPosition;
            set => localPosition = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
        }

        public Quaternion rotation
        {
            get => p == null ? localRotation : p.rotation * localRotation;
            set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public class RectTransform : Transform { }

    public enum KeyCode { Space, E, LeftShift, LeftControl, Joystick1Button0, Joystick1Button1, Joystick1Button2 }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        /// <summary>
        /// Returns the set value at once, and 0 for a name that was never set; Unity smooths
        /// keyboard axes over time and throws for an axis that is not defined.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds, so time is the frame count times 0.02 and no real clock is
        /// involved; Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") => values.GetValueOrDefault(key, defaultValue);
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Application
    {
        /// <summary>
        /// Sets a flag that the console host checks before reading its next command, rather than
        /// ending the process as a Unity player does.
        /// </summary>
        public static void Quit() => Engine.quitRequested = true;
    }

    /// <summary>The host's side of the stand-in: the loaded scene, input and one frame at a time.</summary>
    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string method;
            public float due;
        }

        internal static int frame;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Object> destroys = new List<Object>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        public static bool quitRequested;

        /// <summary>The active objects of the loaded scene, parents before children.</summary>
        public static IEnumerable<GameObject> Objects => roots.ToList().SelectMany(Active);

        static IEnumerable<GameObject> Active(Transform t) =>
            t.gameObject.activeSelf ? t.children.ToList().SelectMany(Active).Prepend(t.gameObject) : Enumerable.Empty<GameObject>();

        internal static List<T> Live<T>() => Objects.SelectMany(g => g.components).OfType<T>().ToList();

        /// <summary>Takes a built object out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject g)
        {
            roots.Remove(g.transform);
            return g;
        }

        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;

        /// <summary>The key is down for the next frame.</summary>
        public static void Press(KeyCode key) => Input.keys.Add(key);

        public static void Frame()
        {
            frame++;
            List<MonoBehaviour> live = Live<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live.Where(started.Add).ToList())
            {
                Send(b, "OnEnable");
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live) Send(b, "Update");
            timers.RemoveAll(t => t.owner.destroyed);
            foreach (Timer t in timers.Where(t => t.due <= Time.time + 0.001f).ToList())
            {
                timers.Remove(t);
                Resume(t);
            }
            Live<AI.NavMeshAgent>().ForEach(a => a.Step());
            Live<Rigidbody>().ForEach(r => r.Step());
            Physics.Triggers();
            foreach (MonoBehaviour b in live) Send(b, "LateUpdate");
            destroys.ToList().ForEach(Remove);
            destroys.Clear();
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                roots.ToList().ForEach(t => Remove(t.gameObject));
                timers.Clear();
                Console.WriteLine("scene: " + scene);
                SceneManager.Loaded(scene);
            }
            Input.keys.Clear();
        }

        internal static void Resume(Timer t)
        {
            if (t.routine == null)
            {
                Send(t.owner, t.method);
            }
            else if (t.routine.MoveNext())
            {
                t.due = Time.time + (t.routine.Current is WaitForSeconds w ? w.seconds : 0);
                timers.Add(t);
            }
        }

        static void Remove(Object o)
        {
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var g = (GameObject)o;
            foreach (Transform child in g.transform.children.ToList()) Remove(child.gameObject);
            foreach (Component k in g.components)
            {
                k.destroyed = true;
                if (k is MonoBehaviour b && started.Remove(b)) Send(b, "OnDestroy");
            }
            (g.transform.parent?.children ?? roots).Remove(g.transform);
            g.destroyed = true;
        }

        /// <summary>Calls the component's method of that name, private ones too, if it has one.</summary>
        internal static void Send(Component c, string message, params object[] args) =>
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void SendAll(GameObject g, string message, object arg) =>
            g.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, arg));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string pending;

        /// <summary>Raised with the scene's name after the old scene is gone; the host builds the new one.</summary>
        public static event Action<string> sceneLoaded;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Loaded(string sceneName) => sceneLoaded?.Invoke(sceneName);
    }
}
