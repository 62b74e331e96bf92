// The engine stand-in's own loop, for a host (an example, a test): not a Unity type. One call to
// Frame runs one frame in the engine's order; Reset starts again from an empty world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public float resumeAt;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            pendingDestroys.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Reset();
            Resources.Reset();
            Microphone.Reset();
            Application.quit = false;
            SceneManagement.SceneManager.Reset();
        }

        /// <summary>
        /// Runs one frame: Start, FixedUpdate, Update, the coroutines, the animators, LateUpdate,
        /// then the destroys that are due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && mb.awakened && mb.enabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, with the frame's deltaTime; Unity runs
            // it on its own fixed timestep, zero or more times in a frame.
            SendToStarted("FixedUpdate");
            SendToStarted("Update");
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r))
                {
                    continue;
                }
                if (IsWaiting(r))
                {
                    continue;
                }
                Step(r);
            }
            foreach (Animator animator in SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Animator>()).Where(a => a.enabled))
            {
                animator.Update(deltaTime);
            }
            SendToStarted("LateUpdate");

            foreach (var due in pendingDestroys.Where(d => d.Value <= Time.time).ToList())
            {
                pendingDestroys.Remove(due);
                DestroyNow(due.Key);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Runs frames of deltaTime until seconds have passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0f; t < seconds - deltaTime / 2; t += deltaTime)
            {
                Frame(deltaTime);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => go.IsInScene()).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return SceneObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.enabled && mb.IsAlive() && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>
        /// Calls a message, private ones included, looked up on the component's own class first
        /// and then on its bases; an exception is written out and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            string key = mb.GetType().FullName + "." + message + "/" + args.Length;
            if (!messageCache.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = mb.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messageCache[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static void Report(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awakened)
            {
                mb.awakened = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.IsAlive())
            {
                Send(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToList())
            {
                if (active)
                {
                    (c as Behaviour)?.MarkEnabled();
                }
                if (c is MonoBehaviour mb)
                {
                    if (active)
                    {
                        Awaken(mb);
                    }
                    else
                    {
                        StopCoroutines(mb);
                        if (mb.enabled)
                        {
                            Send(mb, "OnDisable");
                        }
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive GameObject and logs an error; here
            // the first step runs at once, and the routine is only dropped at the next frame's
            // IsWaiting check.
            Routine r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        private static bool IsWaiting(Routine r)
        {
            if (!r.owner.IsAlive() || !r.owner.gameObject.activeInHierarchy)
            {
                routines.Remove(r);
                return true;
            }
            switch (r.waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time < r.resumeAt;
                case WaitUntil w:
                    return !Check(w);
                case Coroutine c:
                    return !c.done;
                default:
                    return false;
            }
        }

        private static bool Check(WaitUntil w)
        {
            try
            {
                return w.predicate();
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        /// </summary>
        private static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    break;
                }
                if (!more)
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.waitingOn = top.Current;
                if (top.Current is WaitForSeconds wait)
                {
                    r.resumeAt = Time.time + wait.seconds;
                }
                return;
            }
            r.handle.done = true;
            routines.Remove(r);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awakened && c.gameObject.IsInScene())
            {
                StopCoroutines(mb);
                if (mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, "OnDisable");
                }
                Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Destroys the scene's objects that DontDestroyOnLoad did not keep.
        /// </summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects().Where(go => go.transform.parent == null && !go.keptOnLoad))
            {
                Destroy(go, 0f);
            }
        }

        /// <summary>
        /// Clones the whole tree and points the clone's fields that referred into the original
        /// tree at the clone's own objects.
        /// </summary>
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (clone.activeInHierarchy)
            {
                ActivationChanged(clone, true);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.SetActive(source.activeSelf);
            clone.transform.parent = parent;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform && !(c is RectTransform) ? clone.transform : AddQuietly(clone, c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static Component AddQuietly(GameObject go, Type type)
        {
            if (type == typeof(RectTransform))
            {
                return go.AddComponent(type);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            return c;
        }

        /// <summary>
        /// Copies what the engine would serialize: the scripts' public fields and the engine
        /// components' own state.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A private script field marked SerializeField is skipped here, like every
                    // other non-public field of a script class, although Unity copies such a field
                    // on Instantiate.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!engineType && !f.IsPublic))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// Only single references and arrays are pointed at the clone's objects. A List of objects,
        /// or a nested serializable class, is handed over as the same reference and keeps pointing
        /// at the original's objects, where Unity would copy it and remap it.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
