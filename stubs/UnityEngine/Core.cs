// Stand-in for the Unity engine's object model: objects, components, activation, messages, coroutines, frames and Instantiate.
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
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool IsNull(Object o)
        {
            return o is null || o.destroyed || (o is Component c && c.go is null);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other is null && IsNull(this);
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// delay is ignored: the object is only queued and goes after LateUpdate of the Step that
        /// is running or the next one, whereas Unity waits the given seconds.
        /// </summary>
        public static void Destroy(Object obj, float delay = 0f) { EngineLoop.QueueDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return EngineLoop.Clone(original, parent);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isPrefab;
        internal bool pending;
        readonly Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            pending = EngineLoop.building > 0 || EngineLoop.cloning;
            // Every object gets a RectTransform in this stub, unlike Unity, where a new GameObject
            // gets a plain Transform.
            transformValue = new RectTransform();
            Attach(transformValue);
            EngineLoop.Register(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
            }
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            EngineLoop.RefreshTree(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
                EngineLoop.Refresh(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject g in transformValue.Subtree())
            {
                if (includeInactive || g.activeInHierarchy)
                    found.AddRange(g.GetComponents<T>());
            }
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            // Matches the object's own name only; Unity's GameObject.Find also accepts a path
            // through the hierarchy separated by '/'.
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go?.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                enabledValue = value;
                if (this is MonoBehaviour mb)
                    EngineLoop.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, notified, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            // Only a method with no parameters is found; with none, m is null and Invoke throws a
            // NullReferenceException here, where Unity logs an error instead.
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone { get { return done; } }
        /// <summary>
        /// Only 0 or 1 here, while Unity reports the progress of a load in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Read nowhere in this stub: a pending load completes on the next Step either way, while
        /// Unity holds an async scene load at 0.9 progress until this is set to true.
        /// </summary>
        public bool allowSceneActivation = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float resumeTime;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// RequireComponent keeps nothing, so AddComponent adds no required components, unlike Unity,
    /// which adds them with the component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>
    /// The host's side of the engine: frames, scene building, prefabs, application messages and
    /// the registry of live objects. Players and tests drive the game through it.
    /// </summary>
    public static class EngineLoop
    {
        internal static int building;
        internal static bool cloning;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        internal static (int index, AsyncOperation op)? pendingLoad;
        internal static int activeScene = -1;

        /// <summary>Exceptions thrown by scripts during messages and coroutines, as Unity logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !g.isPrefab).ToList(); }

        public static IEnumerable<GameObject> RootObjects() { return LiveObjects().Where(g => g.transform.parent == null); }

        public static void BeginScene() { building++; }

        /// <summary>Ends a scene build: every object created since BeginScene gets Awake and OnEnable, in creation order.</summary>
        public static void EndScene()
        {
            if (--building > 0)
                return;
            List<GameObject> created = objects.Where(g => g.pending).ToList();
            foreach (GameObject g in created)
                g.pending = false;
            foreach (GameObject g in created)
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    Refresh(mb);
            }
        }

        /// <summary>Turns an object tree into a prefab: it gets no messages and survives scene loads.</summary>
        public static void MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.transform.Subtree())
            {
                g.isPrefab = true;
                g.pending = false;
            }
            go.keepOnLoad = true;
        }

        /// <summary>Clears every object and all runtime state, as a fresh start of the engine.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
                g.destroyed = true;
            foreach (Component c in objects.SelectMany(g => g.components))
                c.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneBuilders.Clear();
            Exceptions.Clear();
            pendingLoad = null;
            activeScene = -1;
            building = 0;
            Time.ResetClock();
            Input.Clear();
            Resources.Clear();
            Application.openedURLs.Clear();
        }

        internal static IEnumerable<GameObject> Subtree(this Transform t)
        {
            yield return t.gameObject;
            foreach (Transform child in t.children.ToList())
            {
                foreach (GameObject g in child.Subtree())
                    yield return g;
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject g in root.transform.Subtree())
            {
                if (!g.activeInHierarchy)
                    coroutines.RemoveAll(c => c.owner.go == g);
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    Refresh(mb);
            }
        }

        /// <summary>Sends Awake, OnEnable or OnDisable so the behaviour's state follows its object.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject g = mb.go;
            bool live = !mb.destroyed && g != null && !g.destroyed && !g.pending && !g.isPrefab && g.activeInHierarchy;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                live = !mb.destroyed && g.activeInHierarchy;
            }
            bool on = live && mb.awoken && mb.enabled;
            if (on && !mb.notified)
            {
                mb.notified = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.notified)
            {
                mb.notified = false;
                Send(mb, "OnDisable");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                if (found != null)
                    break;
            }
            return methods[(type, name, argc)] = found;
        }

        /// <summary>Calls a message method by name if the behaviour has one; exceptions are logged as Unity does.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null)
                return null;
            try
            {
                object result = m.Invoke(mb, args.Length == 0 ? null : args);
                if (result is IEnumerator routine)
                    StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        /// <summary>Sends a message to every live, active and enabled behaviour, as the engine does for application events.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.awoken && mb.isActiveAndEnabled)
                    Send(mb, message, args);
            }
        }

        public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        public static void SendApplicationPause(bool pause) { Broadcast("OnApplicationPause", pause); }
        public static void SendApplicationQuit() { Broadcast("OnApplicationQuit"); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            // On an inactive object the routine is dropped silently and an already finished
            // Coroutine is returned; Unity logs an error that the coroutine could not be started.
            if (routine == null || !owner.go.activeInHierarchy)
            {
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            Advance(c);
            if (!c.done)
                coroutines.Add(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                    {
                        c.stack.Push(nested);
                        continue;
                    }
                    c.wait = y;
                    c.waitFrame = Time.frameCount;
                    if (y is WaitForSeconds w)
                        c.resumeTime = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return Time.frameCount > c.waitFrame;
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!Object.IsNull(obj) && !destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.destroyed)
                    return;
                List<GameObject> tree = go.transform.Subtree().ToList();
                go.transform.SetParent(null, false);
                foreach (GameObject g in tree)
                    g.activeSelfValue = false;
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToList())
                        DestroyComponent(c);
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component comp && !(obj is Transform))
            {
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
            }
            else if (obj != null)
            {
                // A Transform lands here too and is only flagged destroyed, so it compares equal
                // to null while its object lives on; Unity refuses to destroy a Transform and logs
                // an error.
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                coroutines.RemoveAll(co => co.owner == (object)mb);
                if (mb.notified)
                {
                    mb.notified = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                    Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        /// <summary>Runs one frame: pending scene load, Start, Update, coroutines, animators, LateUpdate, then destruction.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            if (pendingLoad.HasValue)
            {
                var load = pendingLoad.Value;
                pendingLoad = null;
                LoadScene(load.index);
                load.op.done = true;
            }
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            RunUpdate("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
                    coroutines.Remove(c);
                else if (coroutines.Contains(c) && Ready(c))
                {
                    Advance(c);
                    if (c.done)
                        coroutines.Remove(c);
                }
            }
            foreach (Animator a in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Animator>()).Where(a => a.enabled).ToList())
                a.Tick(deltaTime);
            RunUpdate("LateUpdate");
            foreach (Object o in destroyQueue.ToList())
                DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        static void RunUpdate(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled)
                    Send(mb, message);
            }
        }

        /// <summary>Loads a scene at once: objects not kept with DontDestroyOnLoad go, then the scene's builder runs.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject root in RootObjects().Where(g => !g.keepOnLoad).ToList())
                DestroyNow(root);
            activeScene = index;
            BeginScene();
            try
            {
                sceneBuilders[index]();
            }
            finally
            {
                EndScene();
            }
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasCloning = cloning;
            cloning = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
            }
            finally
            {
                cloning = wasCloning;
            }
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
                copy.transform.SetParent(parent, false);
            foreach (GameObject g in copy.transform.Subtree())
                g.pending = building > 0;
            // Outside a scene build the copy gets Awake and OnEnable before Instantiate returns,
            // as in Unity; during a build they wait for EndScene, whereas Unity wakes instantiated
            // objects at once.
            if (building == 0)
                RefreshTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyFrom(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (cc is MonoBehaviour mb)
                    behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies serialized fields (public or [SerializeField]; every field of engine types), pointing
        /// references inside the copied tree at their copies.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
                ((Behaviour)to).enabled = b.enabled;
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields count as serialized here too and are copied, though Unity
                    // does not serialize readonly fields.
                    bool serialized = engineType || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField));
                    if (!serialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (f.GetValue(from) is Events.UnityEventBase events)
                    {
                        ((Events.UnityEventBase)f.GetValue(to)).CopyListeners(events, d => RemapDelegate(d, map));
                        continue;
                    }
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        /// <summary>A listener on an object inside the copied tree is pointed at its copy, as prefab events are.</summary>
        static Delegate RemapDelegate(Delegate call, Dictionary<object, object> map)
        {
            return call.Target != null && map.TryGetValue(call.Target, out object target)
                ? Delegate.CreateDelegate(call.GetType(), target, call.Method)
                : call;
        }

        static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : value;
            if (value is IList list && (value is Array || value.GetType().IsGenericType))
            {
                IList copy = value is Array arr ? (IList)arr.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                for (int i = 0; i < copy.Count; i++)
                {
                    if (copy[i] is Object item && map.TryGetValue(item, out object m))
                        copy[i] = m;
                }
                return copy;
            }
            // Any other reference, such as an instance of a plain serializable class, is shared
            // between original and copy here, whereas Unity's Instantiate gives the copy its own
            // instance.
            return value;
        }
    }
}
