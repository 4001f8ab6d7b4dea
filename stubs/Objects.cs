// Stand-in for Unity's engine (not Unity's code): the scene objects, written from what the scripts
// in src/ and the host example call. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Base of every scene object and asset; a destroyed object equals null and tests false.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            return aAlive == bAlive && (!aAlive || ReferenceEquals(a, b));
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();

        /// <summary>
        /// Clones the whole tree under the new parent, keeping its local position.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            return original.Clone(parent, null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return original.Clone(parent, position);
        }

        /// <summary>
        /// Destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(GameObject obj)
        {
            obj.Kill();
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindFirstObjectByType<T>();

        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();

        /// <summary>
        /// The first component of type T on an object active in the hierarchy, or null.
        /// </summary>
        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (GameObject obj in GameObject.live)
            {
                T found = obj.GetComponent<T>();
                if (found != null && obj.activeInHierarchy)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A node of the scene: a transform, components and an active flag.
    /// </summary>
    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Creates an object in the scene; listing typeof(RectTransform) gives it a RectTransform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            live.Add(this);
            transform = (Transform)Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        /// <summary>
        /// Adds the component; a behaviour on an object active in the hierarchy gets its Awake.
        /// </summary>
        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                behaviour.Call("Awake");
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>() where T : class
        {
            return GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// Copies the tree with every field of every component; references into the tree point to
        /// the copy's parts, others stay shared, and runtime button listeners are not copied.
        /// </summary>
        internal GameObject Clone(Transform parent, Vector3? position)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject root = CopyTree(copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                for (Type type = pair.Value.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Value);
                        if (value is Object reference && copies.TryGetValue(reference, out Object copy))
                        {
                            field.SetValue(pair.Value, copy);
                        }
                        else if (value is UnityEvent)
                        {
                            field.SetValue(pair.Value, new UnityEvent());
                        }
                    }
                }
                if (pair.Key is Transform original)
                {
                    ((Transform)pair.Value).children = original.children.ConvertAll(child => (Transform)copies[child]);
                }
                if (pair.Value is MonoBehaviour behaviour)
                {
                    behaviour.started = false;
                }
            }
            root.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
            }
            foreach (Object copy in copies.Values)
            {
                if (copy is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Awake");
                }
            }
            return root;
        }

        private GameObject CopyTree(Dictionary<Object, Object> copies)
        {
            GameObject copy = (GameObject)Copy();
            copies[this] = copy;
            live.Add(copy);
            copy.components = components.ConvertAll(component => (Component)(copies[component] = component.Copy()));
            foreach (Transform child in transform.children)
            {
                child.gameObject.CopyTree(copies);
            }
            return copy;
        }

        /// <summary>
        /// Destroys the object and its children now; behaviours get their OnDestroy.
        /// </summary>
        internal void Kill()
        {
            if (destroyed)
            {
                return;
            }
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).gameObject.Kill();
            }
            transform.SetParent(null, false);
            live.Remove(this);
            foreach (Component component in components)
            {
                (component as MonoBehaviour)?.Call("OnDestroy");
                component.destroyed = true;
            }
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    }

    /// <summary>
    /// Position and hierarchy; there is no rotation, and a parent's scale does not reach its
    /// children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Always the identity, as there is no rotation.
        /// </summary>
        public Quaternion rotation => Quaternion.identity;

        /// <summary>
        /// A point of this transform's space in world space: with no rotation and no scale passed
        /// on, the point moved by this position.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + point;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
            }
        }
    }

    /// <summary>
    /// A UI transform; on this overlay canvas its position is in screen pixels.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>
    /// A script; its Awake, Start, Update and OnDestroy are found by name.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// An axis-aligned box at its transform's position, sized by its scale.
    /// </summary>
    public class BoxCollider : Collider
    {
    }

    /// <summary>
    /// A top-down orthographic camera: screen right is world +x, screen up is world +z.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 800;
        public int pixelHeight = 600;

        public static Camera main => FindFirstObjectByType<Camera>();

        private float UnitsPerPixel => 2f * orthographicSize / pixelHeight;

        /// <summary>
        /// A ray straight down from the camera's height through the screen pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            Vector3 origin = new Vector3(eye.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, eye.y, eye.z + (position.y - pixelHeight / 2f) * UnitsPerPixel);
            return new Ray(origin, new Vector3(0f, -1f, 0f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / UnitsPerPixel + pixelWidth / 2f, (position.z - eye.z) / UnitsPerPixel + pixelHeight / 2f, eye.y - position.y);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
