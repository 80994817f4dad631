// Stands in for Unity: the scene of objects and components, and the frame loop that calls the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(map, null);
            foreach (var part in map.Values.OfType<Component>()) part.Remap(map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Print($"Instantiate {clone.name} at {position}");
            Engine.Wake(clone.Tree());
            return (T)map[original];
        }

        public static void Destroy(GameObject obj)
        {
            if (Engine.doomed.Add(obj)) Engine.Print($"Destroy {obj.name}");
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // The new component gets Awake at the next Engine.Wake, unlike Unity, which calls
            // Awake inside AddComponent when the object is active.
            var part = new T { gameObject = this };
            components.Add(part);
            return part;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Print($"SetActive {name} {value}");
            if (!value) foreach (var b in Tree().SelectMany(o => o.components).OfType<MonoBehaviour>()) b.routines.Clear();
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal GameObject Clone(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.components.Clear();
            map[this] = copy;
            foreach (var part in components)
            {
                var twin = part.Copy();
                twin.gameObject = copy;
                copy.components.Add(twin);
                map[part] = twin;
            }
            copy.transform.parent = parent;
            foreach (var child in transform.children.ToList()) child.gameObject.Clone(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// This is a shallow copy, so a clone shares arrays and lists with its original and keeps
        /// private field values. Unity copies serialized arrays and gives non-serialized fields
        /// their defaults.
        /// </summary>
        internal virtual Component Copy() => (Component)MemberwiseClone();

        // Points a clone's references to parts of the copied tree at the clone's own parts.
        internal void Remap(Dictionary<Object, Object> map)
        {
            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.GetValue(this) is Object o && map.TryGetValue(o, out var twin)) field.SetValue(this, twin);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation;

        // Unlike Unity, setting the parent keeps the local position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Vector3 up
        {
            get => rotation * new Vector3(0, 1, 0);
            set => rotation = Quaternion.Euler(0, 0, MathF.Atan2(-value.x, value.y) * 180 / MathF.PI);
        }

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy.parentTransform = null;
            copy.children = new();
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal List<Routine> routines = new();
        internal bool awake, started;

        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { steps = routine };
            routines.Add(r);
            Advance(r);
        }

        internal void Advance(Routine r)
        {
            try
            {
                if (r.steps.MoveNext())
                {
                    r.at = r.steps.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e) { Console.Error.WriteLine(e); }
            routines.Remove(r);
        }

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.routines = new();
            return copy;
        }
    }

    internal class Routine
    {
        public IEnumerator steps;
        public float at;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HideInInspector : Attribute { }

    // The host's part: a level builder adds objects, then steps frames; the log shows what a screen
    // and a speaker would.
    public static class Engine
    {
        public static TextWriter Log = Console.Out;
        public static float frameTime = 1f / 60;
        internal static List<GameObject> objects = new();
        internal static HashSet<GameObject> doomed = new();
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            Physics2D.touching.Clear();
            Physics2D.ignored.Clear();
            Input.axes.Clear();
            Input.keysDown.Clear();
            Input.leftButton = false;
            Random.rng = new System.Random(1);
            Time.time = Time.realtimeSinceStartup = fixedTime = 0;
            Time.timeScale = 1;
        }

        // Takes a built object tree out of the scene, so that it serves only to be instantiated.
        public static GameObject Prefab(GameObject root)
        {
            foreach (var o in root.Tree()) objects.Remove(o);
            return root;
        }

        public static void Step()
        {
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += frameTime;
            Wake(objects.ToList());
            foreach (var b in Parts().OfType<MonoBehaviour>())
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Physics2D.Simulate();
            }
            // LateUpdate, OnEnable, OnDisable and OnDestroy are never sent, unlike Unity, which
            // calls them.
            Each("Update");
            foreach (var b in Parts().OfType<MonoBehaviour>())
                foreach (var r in b.routines.ToList())
                    if (b.routines.Contains(r) && r.at <= Time.time) b.Advance(r);
            foreach (var root in doomed)
            {
                root.transform.parent = null;
                foreach (var o in root.Tree().ToList())
                {
                    objects.Remove(o);
                    o.destroyed = true;
                    foreach (var part in o.components) part.destroyed = true;
                }
            }
            doomed.Clear();
            Input.keysDown.Clear();
        }

        internal static List<Component> Parts() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

        internal static void Wake(IEnumerable<GameObject> list)
        {
            foreach (var b in list.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                if (!b.awake && b.gameObject.activeInHierarchy)
                {
                    b.awake = true;
                    Send(b, "Awake");
                }
            }
        }

        static void Each(string method)
        {
            foreach (var part in Parts())
                if (part.gameObject.activeInHierarchy && (part is not MonoBehaviour b || b.started)) Send(part, method);
        }

        internal static void Message(GameObject target, string method, object arg)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
                if (target.activeInHierarchy) Send(b, method, arg);
        }

        // Unity's message methods are private, so they are found by name; an exception is reported
        // and the frame goes on, as in Unity.
        static void Send(Component part, string method, params object[] args)
        {
            var key = (part.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(part, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        public static void Print(string text) => Log?.WriteLine($"{Time.realtimeSinceStartup:0.00} {text}");
    }
}
