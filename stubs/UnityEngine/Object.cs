// Stand-in for the Unity engine (UnityEngine), written for this build: objects, game objects,
// components and transforms, with Unity's null semantics for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; } = "";

        private static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsDead(a) || IsDead(b))
                return IsDead(a) && IsDead(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public override bool Equals(object other)
        {
            // Equals compares references only, so a destroyed object does not equal null here.
            // Unity's Equals applies the same rule as ==, where a destroyed object counts as null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Runtime.Clone(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Runtime.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Runtime.Clone(original, parent, worldPositionStays);
        }

        public static Object Instantiate(Object original)
        {
            return Runtime.Clone(original, null, true);
        }

        public static void Destroy(Object obj)
        {
            Runtime.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        /// <summary>
        /// This stub's body is empty because no scene is ever unloaded here. Unity instead marks
        /// the object to survive loading a new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Runtime.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components).Where(c => type.IsInstanceOfType(c) && !c.m_destroyed)
                .Cast<Object>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            var t = new RectTransform();
            t.m_gameObject = this;
            m_components.Add(t);
            Runtime.Roots.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsAsset
        {
            get
            {
                var t = transform;
                while (t.parent != null)
                    t = t.parent;
                return t.gameObject.m_asset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value)
                return;
            m_activeSelf = value;
            Runtime.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null)
                    AddComponent(r.m_Type);
            var c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            Runtime.SetSerializedDefaults(c);
            m_components.Add(c);
            Runtime.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            var own = GetComponent(typeof(T));
            if (own != null)
                return (T)(object)own;
            foreach (var child in transform.m_children)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return Runtime.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && Runtime.Matches(g, name));
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : ""; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                Runtime.Refresh(this);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Position is the sum of local positions up the parent chain, ignoring scale and rotation.
        /// Unity applies each parent's rotation and scale as well.
        /// </summary>
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            else
                Runtime.Roots.Remove(gameObject);
            m_parent = p;
            if (p != null)
                p.m_children.Add(this);
            else
                Runtime.Roots.Add(gameObject);
            if (worldPositionStays)
                position = world;
            Runtime.Refresh(gameObject);
        }

        private List<Transform> Siblings
        {
            get { return m_parent != null ? m_parent.m_children : Runtime.Roots.Select(g => g.transform).ToList(); }
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(Math.Min(index, m_parent.m_children.Count), this);
            }
            else
            {
                Runtime.Roots.Remove(gameObject);
                Runtime.Roots.Insert(Math.Min(index, Runtime.Roots.Count), gameObject);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToList().GetEnumerator();
        }
    }

    /// <summary>Every game object here carries a RectTransform, as UI objects do in Unity.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// In this stub, offsetMin and offsetMax are plain stored values, independent of sizeDelta
        /// and of each other. In Unity, setting them moves the rect's edges and so changes
        /// sizeDelta and the anchored position.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        public Rect rect
        {
            // The rect is always centred on the origin, ignoring anchors and offsets. Unity
            // computes it from the pivot and anchors, so it is centred only when the pivot is
            // (0.5, 0.5).
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only default values are filled in here, and no Awake or OnEnable is called. Unity's
            // CreateInstance calls both on the new object.
            var o = (T)Activator.CreateInstance(typeof(T));
            Runtime.SetSerializedDefaults(o);
            return o;
        }
    }
}
