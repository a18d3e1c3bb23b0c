// Stand-in for the Unity engine: objects, the scene's GameObjects, their components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // equality stays by reference; only == knows destroyed objects
    public class Object
    {
        public string name;

        [NonSerialized]
        internal bool destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static bool IsNull(Object o)
        {
            return o is null || o.destroyed;
        }

        /// <summary>
        /// Clones the whole tree with its components and active states, at the original's place.
        /// Fields are copied; those that point into the tree point into the clone.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var clones = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, clones);
            copy.transform.position = original.transform.position;

            foreach (var pair in clones)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
                    {
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Copies every instance field not marked NonSerialized, private ones
                            // without SerializeField included, unlike Unity, which copies only
                            // serialized fields.
                            if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                            {
                                object value = field.GetValue(source);
                                field.SetValue(pair.Value, value is Object reference && clones.TryGetValue(reference, out Object clone) ? clone : value);
                            }
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> clones)
        {
            // The clone keeps the source's name, unlike Unity, which appends "(Clone)".
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            clones[source] = copy;
            clones[source.transform] = copy.transform;

            foreach (Component component in source.components.Skip(1))
            {
                clones[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = Clone(child.gameObject, clones).transform;
                childCopy.Attach(copy.transform);
                childCopy.localPosition = child.localPosition;
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only sets the flag, unlike Unity, which also calls OnEnable or OnDisable on the
            // object's scripts.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable runs here, unlike Unity's AddComponent.
            return (T)Add(new T());
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Inactive objects are searched too.
        public T GetComponentInChildren<T>() where T : Component
        {
            return transform.GetComponentsInChildren<T>().FirstOrDefault();
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // The components of type T on every active object of the scene.
        internal static List<T> Active<T>()
        {
            return scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>
        /// Inactive children are collected too, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            var found = new List<T>();
            transform.Collect(found);
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public virtual bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }

    /// <summary>
    /// Position only: children follow their parent; there is no rotation or scale.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // Keeps the world position.
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Attach(newParent);
            position = world;
        }

        internal void Attach(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        internal void Collect<T>(List<T> found)
        {
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in children)
            {
                child.Collect(found);
            }
        }
    }
}
