// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, transforms,
// instantiation and the player loop. The host drives the loop by calling PlayerLoop.Tick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;

        private string objectName = "";

        /// <summary>A component's name is its game object's.</summary>
        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objectName;
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else objectName = value;
            }
        }

        public int GetInstanceID() => id;

        /// <summary>A destroyed or null object is false, as in Unity.</summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive) return aLive == bLive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;
        public override string ToString() => name;

        private static readonly List<Object> pendingDestroy = new List<Object>();

        /// <summary>Destroyed at the end of the current tick, as Unity does at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) pendingDestroy.Add(obj);
        }

        internal static void DestroyPending()
        {
            foreach (Object obj in pendingDestroy.ToArray()) DestroyImmediate(obj);
            pendingDestroy.Clear();
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            // Destroying a Transform here destroys its whole game object, whereas Unity refuses to
            // destroy a Transform component and only logs an error.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform t) t.gameObject.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// This does nothing in this stub, which has no scene loading; Unity moves the object into
        /// a scene that is kept when other scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        /// <summary>
        /// Components on inactive game objects are returned here too, while Unity's
        /// FindObjectsOfType leaves out inactive objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.ToArray().Where(go => go).SelectMany(go => go.GetComponents<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, true);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Clone(original, false);
            Transform t = copy is GameObject go ? go.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            t.gameObject.Enter();
            return copy;
        }

        /// <summary>Copies a game object's hierarchy; references inside it are pointed at the copies.</summary>
        internal static Object Clone(Object original, bool enter)
        {
            // A ScriptableObject fails the cast to Component here, though Unity can instantiate
            // one.
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CopyTree(null, map);
            foreach (Object made in map.Values.ToList())
            {
                if (made is Component c) Remap(c, map);
            }
            copy.name = source.name + "(Clone)";
            if (enter) copy.Enter();
            return original is GameObject ? copy : map[original];
        }

        private static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.Name == nameof(Component.gameObjectField)) continue;
                    object value = field.GetValue(target);
                    object remapped = RemapValue(value, map);
                    if (!ReferenceEquals(value, remapped)) field.SetValue(target, remapped);
                }
            }
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array array when array.GetType().GetElementType() is Type element && (typeof(Object).IsAssignableFrom(element) || (element.IsValueType && !element.IsPrimitive && !element.IsEnum && element.Namespace != nameof(UnityEngine))):
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < newArray.Length; i++) newArray.SetValue(RemapValue(newArray.GetValue(i), map), i);
                    return newArray;
                case ValueType v when !(v is Enum) && !v.GetType().IsPrimitive && v.GetType().Namespace != nameof(UnityEngine) && v.GetType().Namespace != nameof(System):
                    object boxed = v;
                    foreach (FieldInfo field in boxed.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        field.SetValue(boxed, RemapValue(field.GetValue(boxed), map));
                    }
                    return boxed;
                default:
                    return value;
            }
        }
    }

    public class GameObject : Object
    {
        /// <summary>Every game object placed in the scene; prefabs and bundle assets stay out of it.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool enter)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObjectField = this;
            components.Add(transform);
            if (enter) Enter();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            primitive.AddComponent<MeshRenderer>();
            primitive.AddComponent<SphereCollider>();
            return primitive;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectField = this;
            components.Add(component);
            if (inScene) PlayerLoop.Awaken(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// includeInactive is passed down but never checked, so inactive children are always
        /// searched; Unity skips them unless it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal void RemoveComponent(Component component)
        {
            if (inScene) PlayerLoop.Send(component, "OnDisable", "OnDestroy");
            component.destroyed = true;
            components.Remove(component);
        }

        /// <summary>Places the object and its children in the scene and wakes their components.</summary>
        internal void Enter()
        {
            if (inScene) return;
            inScene = true;
            scene.Add(this);
            foreach (Component component in components.ToArray()) PlayerLoop.Awaken(component);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Enter();
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component component in components.ToArray())
            {
                if (inScene) PlayerLoop.Send(component, "OnDisable", "OnDestroy");
                component.destroyed = true;
            }
            destroyed = true;
            scene.Remove(this);
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }

        internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name, false) { layer = layer, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Copy();
                clone.gameObjectField = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in transform.children) child.gameObject.CopyTree(copy.transform, map);
            return copy;
        }
    }

    public enum PrimitiveType { Sphere }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>
        /// Every field is copied here, private ones too, and lists and other reference fields stay
        /// shared with the original unless Remap replaces them; Unity's Instantiate copies only
        /// serialized fields and gives the copy its own collections.
        /// </summary>
        internal virtual Component Copy()
        {
            Component copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour mono) mono.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only stores the flag in this stub; in Unity it also calls OnEnable or
        /// OnDisable on an active object.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// This stub only constructs the object, whereas Unity also calls Awake and OnEnable on a
        /// new ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent != null ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent != null ? parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parent != null ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent != null ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 lossyScale => parent != null ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// With worldPositionStays, only position and rotation are kept here; Unity also adjusts
        /// localScale to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(worldPosition, worldRotation);
            if (newParent != null && newParent.gameObject.inScene) gameObject.Enter();
        }

        internal override Component Copy() => throw new InvalidOperationException("transforms are copied with their game object");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
    }

    /// <summary>
    /// The game loop: the host calls Tick; each live scene object's behaviours get Start before
    /// their first update, then FixedUpdate and Update, with Time set.
    /// </summary>
    public static class PlayerLoop
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Tick(float deltaTime)
        {
            // Each tick runs FixedUpdate exactly once with fixedDeltaTime set to the tick's
            // length, and sends no LateUpdate; Unity keeps fixedDeltaTime fixed, runs FixedUpdate
            // zero or more times per frame and calls LateUpdate after Update.
            Time.deltaTime = Time.unscaledDeltaTime = Time.fixedDeltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Live()) if (!behaviour.started) { behaviour.started = true; Send(behaviour, "Start"); }
            foreach (MonoBehaviour behaviour in Live()) Send(behaviour, "FixedUpdate");
            foreach (MonoBehaviour behaviour in Live()) Send(behaviour, "Update");
            Object.DestroyPending();
        }

        /// <summary>Ticks for the given seconds in steps of fixedDeltaTime.</summary>
        public static void Run(float seconds, Action afterEachTick = null)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += Time.fixedDeltaTime)
            {
                Tick(Time.fixedDeltaTime);
                afterEachTick?.Invoke();
            }
        }

        /// <summary>Destroys every object in the scene.</summary>
        public static void Clear()
        {
            foreach (GameObject go in GameObject.scene.ToArray()) Object.DestroyImmediate(go);
            Object.DestroyPending();
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            GameObject.scene.ToArray().Where(go => go && go.activeInHierarchy)
                .SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>().Where(b => b && b.enabled).ToList()
                .Where(b => b);

        /// <summary>
        /// Awake and OnEnable go even to inactive objects and disabled behaviours here; Unity holds
        /// Awake until the object is active and sends OnEnable only when enabled.
        /// </summary>
        internal static void Awaken(Component component)
        {
            Send(component, "Awake", "OnEnable");
        }

        internal static void Send(Component component, params string[] names)
        {
            foreach (string name in names)
            {
                if (!component) return;
                MethodInfo method = Find(component.GetType(), name);
                try
                {
                    method?.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    // Here the exception escapes Send and ends the tick; Unity logs an exception
                    // thrown by a message and goes on with the other behaviours.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            return messages[(type, name)] = found;
        }
    }
}
