// Stand-in for the Unity engine's object model (UnityEngine.Object, Component, Behaviour,
// MonoBehaviour, GameObject, Transform, RectTransform), written from the scripts' calls. The
// engine's loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Unity's null: a destroyed object, or a component that was never put on a GameObject,
        /// equals null.
        /// </summary>
        internal virtual bool IsAlive()
        {
            return !destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.IsAlive();
            bool bNull = ReferenceEquals(b, null) || !b.IsAlive();
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.Destroy(obj, t);
        }

        /// <summary>
        /// Marks the root of the tree, whichever object of it is passed; Unity acts only on root
        /// GameObjects and logs a warning for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Instantiate(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components).OfType<T>().Where(c => c != null).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        internal override bool IsAlive()
        {
            return !destroyed && !ReferenceEquals(owner, null) && !owner.destroyed;
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private static int enables;
        private bool enabledState = true;
        // When it was last enabled: Camera.main takes the cameras in this order.
        [NonSerialized] internal int enabledOrder;

        internal void MarkEnabled()
        {
            enabledOrder = ++enables;
        }

        public bool enabled
        {
            get { return enabledState; }
            set
            {
                if (enabledState == value)
                {
                    return;
                }
                enabledState = value;
                if (value)
                {
                    MarkEnabled();
                }
                if (this is MonoBehaviour mb && owner.IsInScene() && owner.activeInHierarchy)
                {
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awakened;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool keptOnLoad;
        private bool active = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.owner = this;
            components.Add(t);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsInScene()
        {
            return !destroyed && !transform.root.gameObject.isAsset;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            if (c is RectTransform rt)
            {
                // A RectTransform replaces the plain Transform, as in the engine.
                rt.CopyFrom(transform);
                components[0] = rt;
                return rt;
            }
            components.Add(c);
            (c as Behaviour)?.MarkEnabled();
            if (IsInScene() && activeInHierarchy && c is MonoBehaviour mb)
            {
                Engine.Awaken(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && c.IsAlive())
                {
                    return t;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (IsInScene() && wasActive != activeInHierarchy)
            {
                Engine.ActivationChanged(this, value);
            }
        }

        /// <summary>
        /// The host hands trigger contacts in through this (there is no physics).
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // When no method of that name exists, nothing happens here; Unity's default,
            // SendMessageOptions.RequireReceiver, logs an error instead.
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.enabled && activeInHierarchy)
                {
                    Engine.Send(mb, methodName, value);
                }
            }
        }

        /// <summary>
        /// Matches the exact name only; Unity's Find also takes a path with / separators and
        /// searches down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// A tag that is not defined gives no objects here, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    /// <summary>
    /// Position and rotation are kept in world space; a parent orders the tree but does not carry
    /// its children along.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// worldPositionStays is ignored, because positions here are world-space only, so
        /// reparenting never moves the object; Unity with false keeps the local position and so
        /// moves it.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Translate(float x, float y, float z)
        {
            position += rotation * new Vector3(x, y, z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            rotation = rotation * Quaternion.AngleAxis(angle, axis);
        }

        internal void CopyFrom(Transform other)
        {
            position = other.position;
            rotation = other.rotation;
            Transform oldParent = other.parent;
            other.parent = null;
            parent = oldParent;
            foreach (Transform child in other.children.ToList())
            {
                child.parent = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
