// Stand-in for the game engine (UnityEngine), which is not here: its object model. Objects,
// game objects with their components and hierarchy, and the messages the engine sends to
// scripts. The frame loop that drives them is StandIn.Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // As in the engine, a destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Uses the type's short name, while Unity writes the full name, as in Cube
        /// (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, position, rotation);
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }

        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the given object as kept, whereas Unity keeps only root objects
            // and warns when it is handed one that has a parent.
            if (go) go.transform.root.gameObject.kept = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.Live().Where(g => g.activeInHierarchy)
                .SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.components.Where(type.IsInstanceOfType).Cast<Object>())
                .ToList();
            var array = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(array);
            return array;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, kept, self = true;

        /// <summary>
        /// Starts null and takes any string, whereas Unity gives a new object the tag Untagged and
        /// throws when it is set to a tag that is not defined.
        /// </summary>
        public string tag;
        public bool isStatic;

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            this.prefab = prefab;
            Attach(new Transform());
            if (!prefab) Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return self; } }

        public bool activeInHierarchy
        {
            get { return self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool Running { get { return !prefab && activeInHierarchy; } }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // [RequireComponent] adds what it names first, as the engine does.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in require.Types)
                {
                    if (GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (Running) component.Activate();
            return component;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() where T : Component { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
            {
                foreach (var g in child.gameObject.Tree()) yield return g;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            var wasRunning = Tree().Where(g => g.Running).ToList();
            self = value;
            if (prefab) return;
            if (value)
            {
                foreach (var g in Tree().Where(g => g.Running).ToList()) g.Activate();
            }
            else
            {
                foreach (var g in wasRunning) g.Deactivate();
            }
        }

        internal void Activate()
        {
            foreach (var c in components.ToArray())
            {
                if (!destroyed && activeInHierarchy) c.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                mb.routines.Clear();
                if (mb.awoken && mb.enabled) Engine.Send(mb, "OnDisable");
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) Engine.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Compares the whole name, while Unity reads a name that contains a slash as a path
            // through the hierarchy.
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public string tag { get { return go.tag; } set { go.tag = value; } }

        public override string name { get { return go.name; } set { go.name = value; } }

        public Animation animation { get { return GetComponent<Animation>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool CompareTag(string tag) { return go.tag == tag; }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }

        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }

        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }

        internal virtual void Activate() { }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && go.Running) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Awake once, when its object is first active; OnEnable each time it becomes active and enabled.
        internal override void Activate()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            if (enabled && !destroyed && go.activeInHierarchy) Engine.Send(this, "OnEnable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            routines.RemoveAll(r => r.name == methodName);
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Setting the parent keeps the world position and rotation, as the engine does.
        public Transform parent
        {
            get { return parentTransform; }
            // Only world position and rotation are restored; localScale is left as it was, so
            // under a scaled parent the world scale changes, whereas Unity keeps that too.
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var scale = lossyScale;
            var local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        private static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        public RequireComponent(Type requiredComponent) { Types = new[] { requiredComponent }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
