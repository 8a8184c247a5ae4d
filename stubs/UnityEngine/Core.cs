// Stand-in for the Unity engine (UnityEngine), which can't be had here. It is no rebuild of Unity:
// it holds only the members that the game's scripts, the example and the tests call, so that the
// scripts run as Unity runs them. Host is the frame loop that the example (playing Unity's part)
// drives. There is no renderer: world positions leave out rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Unity's null: a destroyed object compares equal to null and is false as a bool.
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject can be destroyed in this stub: a component passed in fails the cast
        /// and throws, whereas Unity removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Host.toDestroy.Add((GameObject)obj);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)(Object)Host.Spawn((GameObject)(Object)original, null, position);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)(Object)Host.Spawn((GameObject)(Object)original, parent, null);

        public static Object FindObjectOfType(Type type)
            => Host.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            Add(new RectTransform());
            Host.roots.Add(transform);
        }

        /// <summary>
        /// Deactivating calls no OnDisable in this stub, while Unity calls it on each script that
        /// leaves the active hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            if (value)
                foreach (var b in transform.GetComponentsInChildren<MonoBehaviour>())
                    Host.Enable(b);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Host.Enable(b);
            return c;
        }

        public static GameObject Find(string name) => Host.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A method that no script has is skipped in silence here; Unity by default logs an error
        /// when the message finds no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                b.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Self first, then depth first; inactive objects are left out, as in Unity.
        public T[] GetComponentsInChildren<T>()
            => transform.Walk().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T c)
                    return c;
            return default;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        internal List<Transform> Siblings => parentTransform == null ? Host.roots : parentTransform.children;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        // Like Unity's default, the object keeps its place on screen unless told otherwise.
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            Siblings.Remove(this);
            parentTransform = newParent;
            Siblings.Add(this);
            if (worldPositionStays)
                position = world;
        }

        /// <summary>
        /// Only a direct child's name matches in this stub; Unity also takes a path with slashes
        /// through several levels.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetAsLastSibling()
        {
            Siblings.Remove(this);
            Siblings.Add(this);
        }

        internal IEnumerable<Transform> Walk() => new[] { this }.Concat(children.SelectMany(c => c.Walk()));
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The size comes from sizeDelta alone in this stub; in Unity the rect also depends on the
        /// anchors and the parent's size, and holds a position.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }

    public struct Rect
    {
        public float width, height;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: turning it off or on calls no OnDisable or OnEnable, as Unity's
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Host.coroutines.Where(c => c.owner == this))
                c.done = true;
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        // Calls a method of the script by name, as Unity does for Awake, Update, messages and Invoke.
        internal void Call(string methodName, params object[] args)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                Host.Safe(() => m.Invoke(this, args));
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's part, played by the example and the tests: the scenes as code, the frame loop, input.
    /// </summary>
    public static class Host
    {
        public const float deltaTime = 0.02f;
        public static int frame { get; private set; }
        public static bool running = true;
        public static string scene { get; private set; }
        // Runs once a frame after the scripts' Update, for the tween engine.
        public static event Action Tick;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneNames = new List<string>();
        internal static string nextScene;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static int loading;
        static readonly List<MonoBehaviour> waking = new List<MonoBehaviour>();

        public static void AddScene(string name, Action build)
        {
            if (!sceneNames.Contains(name))
                sceneNames.Add(name);
            scenes[name] = build;
        }

        // Destroys the current scene and builds the named one; its scripts wake once all is built.
        public static void Load(string name)
        {
            foreach (var r in roots.ToList())
                Kill(r.gameObject);
            coroutines.Clear();
            invokes.Clear();
            scene = name;
            Build(scenes[name]);
        }

        // A prefab is an asset: it stays out of the scene, and only its copies run.
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go.transform);
            return go;
        }

        public static void Press(Vector3 at) => Mouse(at, true);
        public static void Release(Vector3 at) => Mouse(at, false);

        static void Mouse(Vector3 at, bool down)
        {
            Input.mousePosition = at;
            Input.down = down;
            Input.up = !down;
            Frame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / deltaTime) && running; i++)
                Frame();
        }

        public static bool RunUntil(Func<bool> done, float seconds = 20)
        {
            for (int i = 0; i < seconds / deltaTime && running && !done(); i++)
                Frame();
            return done();
        }

        public static void Frame()
        {
            frame++;
            var live = All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.awake).OrderBy(b => b is EventSystems.EventSystem ? 0 : 1).ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in live.Where(b => b && b.gameObject.activeInHierarchy && b.enabled))
                b.Call("Update");
            foreach (var c in coroutines.ToList().Where(c => c.frame < frame && Time.time >= c.wakeAt))
                Step(c);
            coroutines.RemoveAll(c => c.done);
            Tick?.Invoke();
            foreach (var i in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(i);
                if (i.owner)
                    i.owner.Call(i.method);
            }
            Input.down = Input.up = false;
            foreach (var go in toDestroy.ToList())
                Kill(go);
            toDestroy.Clear();
            if (nextScene != null)
            {
                var s = nextScene;
                nextScene = null;
                Load(s);
            }
        }

        internal static List<GameObject> All() => roots.ToList().SelectMany(r => r.Walk()).Select(t => t.gameObject).ToList();

        internal static void Step(Coroutine c)
        {
            bool more = false;
            if (c.owner)
                Safe(() => more = c.routine.MoveNext());
            c.done |= !more;
            c.frame = frame;
            // Any yielded value other than WaitForSeconds, a nested coroutine included, waits only
            // one frame in this stub; Unity waits for the nested coroutine to finish.
            c.wakeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        // Awake once and OnEnable, when the script is in the scene and active; held back while a
        // scene or a copy is being built, so that its fields are set first.
        internal static void Enable(MonoBehaviour b)
        {
            if (loading > 0)
                waking.Add(b);
            else if (!b.destroyed && b.gameObject.activeInHierarchy && roots.Contains(b.transform.root))
            {
                if (!b.awake)
                {
                    b.awake = true;
                    b.Call("Awake");
                }
                b.Call("OnEnable");
            }
        }

        static T Build<T>(Func<T> build)
        {
            loading++;
            var result = build();
            if (--loading == 0)
            {
                var list = waking.Distinct().ToList();
                waking.Clear();
                list.ForEach(Enable);
            }
            return result;
        }

        static void Build(Action build) => Build(() => { build(); return 0; });

        internal static GameObject Spawn(GameObject original, Transform parent, Vector3? position) => Build(() =>
        {
            var copy = Copy(original, parent);
            copy.name = original.name + "(Clone)";
            if (position != null)
                copy.transform.position = position.Value;
            return copy;
        });

        // A live copy: public fields copied, children copied under it.
        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.transform.SetParent(parent, false);
            foreach (var c in original.components)
            {
                var n = c is Transform ? copy.transform : copy.Add((Component)Activator.CreateInstance(c.GetType()));
                // Only public instance fields are copied, and references to objects inside the
                // original still point at the original; Unity also copies serialized private
                // fields and points such references at the copies.
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    f.SetValue(n, f.GetValue(c));
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Destruction here sets flags and unlinks the object without calling OnDisable or
        /// OnDestroy, which Unity calls on each script it destroys.
        /// </summary>
        static void Kill(GameObject go)
        {
            foreach (var t in go.transform.Walk())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
            }
            go.transform.Siblings.Remove(go.transform);
        }
    }
}
