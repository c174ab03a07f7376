// Stand-in for the Unity engine (not the engine itself): objects, components, the transform tree,
// activation and the life-cycle calls (Awake, OnEnable, OnDisable, Start) that Assets relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] private string objectName = string.Empty;
        public virtual string name { get => objectName; set => objectName = value; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here; a component argument fails this cast, whereas
            // Unity's Instantiate also takes a component and returns the copy's component.
            var copy = Cloner.Clone((GameObject)(object)original);
            return (T)(object)copy;
        }

        /// <summary>
        /// Takes effect at once, with OnDisable calls made now, whereas Unity destroys at the end
        /// of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && c.gameObject != null) c.gameObject.RemoveComponent(c);
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] private bool active = true;
        [NonSerialized] internal bool destroyed;
        /// <summary>A root that is not part of the scene (a prefab): it stays dead until copied.</summary>
        [NonSerialized] public bool IsPrefab;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, where Unity gives plain objects a Transform;
            // transform casts components[0], and Cloner skips that first slot, so it must stay the
            // transform.
            var t = new RectTransform();
            t.Attach(this);
            components.Add(t);
            Engine.Roots.Add(this);
        }

        public RectTransform transform => (RectTransform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed &&
            (transform.parent == null ? !IsPrefab && Engine.Roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b) Engine.Disable(b);
            components.Remove(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>
        /// Inactive objects are searched too, and includeInactive below is ignored; Unity's
        /// parameterless GetComponentInChildren and GetComponentsInChildren skip inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        /// <summary>The lookups here always include inactive objects.</summary>
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>This object and all below it, depth first.</summary>
        public IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Tree())
                    yield return g;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            var wasActive = activeInHierarchy;
            destroyed = true;
            if (wasActive) Engine.Refresh(this);
            foreach (var g in Tree()) g.destroyed = true;
            transform.SetParent(null);
            Engine.Roots.Remove(this);
        }

        public override string ToString() => name;
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject owner;
        internal void Attach(GameObject go) { owner = go; }
        public GameObject gameObject => owner;
        public RectTransform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, whereas Unity with true changes
        /// the local position so that the world position stays.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.Roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (!gameObject.destroyed) Engine.Roots.Add(gameObject);
            Engine.Refresh(gameObject);
        }

        /// <summary>
        /// Only direct children with exactly this name match; Unity's Find also follows
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);

        /// <summary>A local point to world space (scale and position, up the tree).</summary>
        public Vector3 TransformPoint(float x, float y, float z)
        {
            var p = new Vector3(localPosition.x + x * localScale.x, localPosition.y + y * localScale.y, localPosition.z + z * localScale.z);
            return parentTransform == null ? p : parentTransform.TransformPoint(p.x, p.y, p.z);
        }
    }

    /// <summary>Every object's transform. Its rect is its size around its pivot; anchors are not laid out.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(1, 1);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public Vector2 anchoredPosition => localPosition;
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        [NonSerialized] internal bool awoken, onEnableCalled, started;

        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; Engine.Refresh(gameObject); }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal Coroutine() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The player loop the host drives: activation, frames (Start, Update, coroutines, OnGUI) and quit.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> Roots = new List<GameObject>();
        /// <summary>While true (the host is building the scene), activation calls nothing.</summary>
        public static bool Loading = true;
        public static bool Quitting { get; internal set; }

        private class Routine { public MonoBehaviour Owner; public IEnumerator Body; public float ResumeAt; }
        private static readonly List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Starts the scene: Awake and OnEnable of every behaviour on an active object, in tree order,
        /// the types named first (the project's script execution order) before the rest.
        /// </summary>
        public static void Start(params Type[] executionOrder)
        {
            Loading = false;
            var all = Roots.ToList().SelectMany(r => r.Tree()).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            int Rank(Behaviour b) { var i = Array.IndexOf(executionOrder, b.GetType()); return i < 0 ? executionOrder.Length : i; }
            foreach (var b in all.OrderBy(Rank)) Wake(b);
        }

        /// <summary>One frame: Start, Update, coroutines, OnGUI.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in live.Where(b => b.started && b.isActiveAndEnabled)) Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r)) continue;
                if (!r.Owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (Time.time + 1e-4f < r.ResumeAt) continue;
                Step(r);
            }
            GUI.BeginFrame();
            foreach (var b in Behaviours().Where(b => b.started && b.isActiveAndEnabled)) Call(b, "OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
        }

        internal static void Quit()
        {
            if (Quitting) return;
            Quitting = true;
            foreach (var b in Behaviours().ToList()) Call(b, "OnApplicationQuit");
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            Roots.ToList().SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { Owner = owner, Body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.Owner == owner);

        private static void Step(Routine r)
        {
            bool more;
            try { more = r.Body.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { routines.Remove(r); return; }
            // Every yield but WaitForSeconds resumes at the next coroutine pass. A routine started
            // in Start or Update is therefore stepped again in the same frame, because that
            // frame's pass runs after Update and ResumeAt equals Time.time, while Unity resumes
            // yield null in the next frame.
            r.ResumeAt = r.Body.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
        }

        /// <summary>Brings every behaviour of a tree in line with its object's activation.</summary>
        internal static void Refresh(GameObject go)
        {
            if (Loading) return;
            foreach (var g in go.Tree().ToList())
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                    if (g.components.Contains(b)) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            var wanted = b.awoken && b.isActiveAndEnabled;
            if (wanted && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!wanted && b.onEnableCalled) Disable(b);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Call(b, "OnDisable");
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a script's message method (private or public) by name; an exception is logged.</summary>
        internal static void Call(Behaviour b, string message)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            if (method == null) return;
            // The return value is dropped, so the body of an IEnumerator Start never runs, while
            // Unity runs it as a coroutine.
            try { method.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    /// <summary>
    /// Instantiate: copies a tree with its components and their serialized fields (public or
    /// [SerializeField]; every field of the engine's own components). References into the copied
    /// tree point at the copies; events start without listeners.
    /// </summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(original, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            Engine.Refresh(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var wasLoading = Engine.Loading;
            Engine.Loading = true;
            var copy = new GameObject(original.name + (parent == null ? "(Clone)" : ""));
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            if (parent != null) copy.transform.SetParent(parent, false);
            Engine.Loading = wasLoading;
            foreach (Transform child in original.transform) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Map(f.GetValue(from), f.FieldType, map));
                }
            }
        }

        private static object Map(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array array && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            // Lists and plain serializable objects are shared with the original, and a List of
            // objects keeps pointing at the originals; Unity copies such values and remaps
            // references into the copied tree.
            return value;
        }
    }
}
