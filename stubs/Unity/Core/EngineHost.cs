// Stand-in for the game engine's player loop, scene loading and lifecycle calls (UnityEngine); see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Host side of the engine stand-in: scene builders, prefabs, frames and quitting. All engine calls
    /// happen on the thread that calls Frame.
    /// </summary>
    public static class EngineHost
    {
        private const int KeptHandle = -1;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class SceneOp
        {
            internal string name;
            internal LoadSceneMode mode;
            internal bool unload;
            internal AsyncOperation operation;
        }

        private sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal float rate;
            internal bool cancelled;
        }

        /// <summary>Live GameObjects (prefabs included) in creation order.</summary>
        internal static readonly List<GameObject> Objects = new List<GameObject>();

        /// <summary>Raised once per frame after Update, coroutines and Invoke (tweens run here).</summary>
        internal static event Action FrameUpdate;

        /// <summary>Raised by Reset after every object is destroyed (to drop state such as tweens).</summary>
        internal static event Action Resetting;

        internal static int deferDepth;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<Scene> Loaded = new List<Scene>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> PendingAwake = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<SceneOp> SceneOps = new List<SceneOp>();
        private static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();
        private static readonly List<(CircleCollider2D a, CircleCollider2D b)> Contacts = new List<(CircleCollider2D, CircleCollider2D)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int _nextHandle = 1;
        private static Scene? _building;
        private static Scene? _active;
        private static int _frame;
        private static bool _inEndOfFrame;

        // ---- host API ----

        public static void RegisterScene(string name, Action build) => Builders[name] = build;

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.isPrefab = true;
            go.sceneHandle = 0;
            return go;
        }

        public static void SetField(object target, string fieldName, object value) => FindField(target, fieldName).SetValue(target, value);

        public static T GetField<T>(object target, string fieldName) => (T)FindField(target, fieldName).GetValue(target);

        public static void Frame(float deltaTime)
        {
            _frame++;
            lock (PressedKeys)
            {
                keysDown.Clear();
                keysDown.UnionWith(PressedKeys);
                PressedKeys.Clear();
            }
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;

            var ops = SceneOps.ToArray();
            SceneOps.Clear();
            foreach (var op in ops)
            {
                RunSceneOp(op);
            }
            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            Guard("FrameUpdate", () => FrameUpdate?.Invoke());
            CallAll("LateUpdate");
            RunTriggers();
            _inEndOfFrame = true;
            RunCoroutines(true);
            _inEndOfFrame = false;
            var doomed = DestroyQueue.ToArray();
            DestroyQueue.Clear();
            foreach (var obj in doomed)
            {
                DestroyNow(obj);
            }
        }

        public static bool RunUntil(Func<bool> until, float maxSeconds, float step = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(maxSeconds / step - 1e-4);
            for (int i = 0; i < frames && !until(); i++)
            {
                Frame(step);
            }
            return until();
        }

        public static void PressKey(KeyCode key)
        {
            lock (PressedKeys)
            {
                PressedKeys.Add(key);
            }
        }

        public static void Quit()
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (!mb.go.isPrefab)
                {
                    Call(mb, "OnApplicationQuit");
                }
            }
            DestroyAll();
        }

        public static void Reset()
        {
            DestroyAll();
            SceneOps.Clear();
            keysDown.Clear();
            lock (PressedKeys)
            {
                PressedKeys.Clear();
            }
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            _frame = 0;
            Guard("Resetting", () => Resetting?.Invoke());
            PlayerPrefs.Reload();
        }

        /// <summary>Path of names from a root; a segment "name[i]" picks the i-th (from 0) object of that name there.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            var found = Pick(Roots(), parts[0]);
            for (int i = 1; i < parts.Length && found is not null; i++)
            {
                found = Pick(found.transform.children.ConvertAll(c => c.gameObject), parts[i]);
            }
            return found;
        }

        private static GameObject Pick(List<GameObject> candidates, string segment)
        {
            int open = segment.LastIndexOf('[');
            if (!segment.EndsWith(']') || open < 1 || !int.TryParse(segment[(open + 1)..^1], out int index))
            {
                index = 0;
                open = segment.Length;
            }
            var named = candidates.FindAll(go => go.name == segment[..open]);
            return index >= 0 && index < named.Count ? named[index] : null;
        }

        public static List<GameObject> Roots() => Objects.FindAll(go => !go.isPrefab && go.transform.parent is null);

        public static List<string> LoadedScenes() => Loaded.ConvertAll(s => s.name);

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go)
        {
            go.sceneHandle = (_building ?? _active)?.handle ?? 0;
            Objects.Add(go);
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (mb.go.activeInHierarchy)
                {
                    Activate(mb);
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool was = go.activeInHierarchy;
            go.activeFlag = value;
            HierarchyChanged(go, was);
        }

        /// <summary>Runs OnEnable/Awake or OnDisable in the subtree whose active state changed.</summary>
        private static void HierarchyChanged(GameObject go, bool was)
        {
            if (go.destroyed || was == go.activeInHierarchy)
            {
                return;
            }
            var changed = new List<GameObject>();
            Collect(go, changed, true);
            foreach (var obj in changed)
            {
                if (was && !obj.activeInHierarchy)
                {
                    DropContacts(obj);
                }
                foreach (var mb in Scripts(obj))
                {
                    if (obj.activeInHierarchy == was)
                    {
                        continue;
                    }
                    if (was)
                    {
                        Disable(mb);
                        StopCoroutines(mb);
                    }
                    else
                    {
                        Activate(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mb && mb.go.activeInHierarchy)
            {
                if (mb.enabled)
                {
                    Activate(mb);
                }
                else
                {
                    Disable(mb);
                }
            }
        }

        /// <summary>Parents a transform; the child (and its subtree) takes the parent's scene and prefab state.</summary>
        internal static void Reparent(Transform child, Transform parent)
        {
            for (var p = parent; p is not null; p = p.parentTransform)
            {
                if (ReferenceEquals(p, child))
                {
                    throw new InvalidOperationException("A transform cannot be parented under itself.");
                }
            }
            bool was = child.gameObject.activeInHierarchy;
            child.parentTransform?.children.Remove(child);
            child.parentTransform = parent;
            if (parent is not null)
            {
                parent.children.Add(child);
                SetScene(child.gameObject, parent.gameObject.sceneHandle, parent.gameObject.isPrefab);
            }
            HierarchyChanged(child.gameObject, was);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent is not null)
            {
                go = go.transform.parent.gameObject;
            }
            SetScene(go, KeptHandle, go.isPrefab);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is not null && !DestroyQueue.Contains(obj))
            {
                DestroyQueue.Add(obj);
            }
        }

        internal static void RunPendingAwake()
        {
            while (deferDepth == 0 && PendingAwake.Count > 0)
            {
                var batch = PendingAwake.ToArray();
                PendingAwake.Clear();
                foreach (var mb in batch)
                {
                    Activate(mb);
                }
            }
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (deferDepth > 0)
            {
                PendingAwake.Add(mb);
                return;
            }
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
                if (!mb.started)
                {
                    PendingStart.Add(mb);
                }
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        /// <summary>Adds go and its descendants (only those with activeSelf set when activeOnly).</summary>
        private static void Collect(GameObject go, List<GameObject> into, bool activeOnly)
        {
            into.Add(go);
            foreach (var child in go.transform.children)
            {
                if (!activeOnly || child.gameObject.activeFlag)
                {
                    Collect(child.gameObject, into, activeOnly);
                }
            }
        }

        private static void SetScene(GameObject go, int handle, bool prefab)
        {
            go.sceneHandle = handle;
            go.isPrefab = prefab;
            foreach (var child in go.transform.children)
            {
                SetScene(child.gameObject, handle, prefab);
            }
        }

        private static List<MonoBehaviour> Scripts(GameObject go) => go.components.OfType<MonoBehaviour>().ToList();

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree, false);
                foreach (var o in tree)
                {
                    foreach (var mb in Scripts(o))
                    {
                        Disable(mb);
                    }
                }
                foreach (var o in tree)
                {
                    foreach (var c in o.components.ToArray())
                    {
                        RemoveComponent(c);
                    }
                    o.destroyed = true;
                    Objects.Remove(o);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                }
                RemoveComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvokes(mb, null);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
                Behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        private static void DestroyAll()
        {
            DestroyRoots(go => true);
            Loaded.Clear();
            _active = null;
            _building = null;
            deferDepth = 0;
            PendingAwake.Clear();
            PendingStart.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            DestroyQueue.Clear();
            Contacts.Clear();
        }

        // ---- scenes ----

        internal static AsyncOperation QueueSceneOp(string name, LoadSceneMode mode, bool unload)
        {
            var op = new SceneOp { name = name, mode = mode, unload = unload, operation = new AsyncOperation() };
            SceneOps.Add(op);
            return op.operation;
        }

        private static void RunSceneOp(SceneOp op)
        {
            if (op.unload)
            {
                int index = Loaded.FindIndex(s => s.name == op.name);
                if (index < 0)
                {
                    Debug.LogError($"Scene to unload is not loaded: {op.name}");
                }
                else
                {
                    int handle = Loaded[index].handle;
                    DestroyRoots(go => !go.isPrefab && go.sceneHandle == handle);
                    if (_active?.handle == handle)
                    {
                        _active = Loaded.Count > 1 ? Loaded[index == 0 ? 1 : 0] : null;
                    }
                    Loaded.RemoveAt(index);
                }
            }
            else if (!Builders.TryGetValue(op.name, out var build))
            {
                Debug.LogError($"Scene '{op.name}' couldn't be loaded because it has not been registered.");
            }
            else
            {
                if (op.mode == LoadSceneMode.Single)
                {
                    DestroyRoots(go => !go.isPrefab && go.sceneHandle != KeptHandle);
                    Loaded.Clear();
                }
                var scene = new Scene(_nextHandle++, op.name);
                Loaded.Add(scene);
                if (op.mode == LoadSceneMode.Single || _active is null)
                {
                    _active = scene;
                }
                var previous = _building;
                _building = scene;
                deferDepth++;
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogError($"Building scene {op.name} failed: {e}");
                }
                finally
                {
                    deferDepth--;
                    _building = previous;
                }
                RunPendingAwake();
                Guard("sceneLoaded", () => SceneManager.RaiseSceneLoaded(scene, op.mode));
            }
            op.operation.isDone = true;
        }

        private static void DestroyRoots(Predicate<GameObject> which)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.transform.parent is null && which(go))
                {
                    DestroyNow(go);
                }
            }
        }

        // ---- frame phases ----

        private static void RunStarts()
        {
            while (PendingStart.Count > 0)
            {
                var batch = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (!mb.started && !mb.destroyed && mb.enableCalled)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        private static void CallAll(string method)
        {
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb.started && mb.enableCalled && !mb.destroyed)
                {
                    Call(mb, method);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.ToArray())
            {
                while (!entry.cancelled && entry.time <= Time.time)
                {
                    if (entry.rate > 0f)
                    {
                        entry.time += entry.rate;
                    }
                    else
                    {
                        entry.cancelled = true;
                    }
                    var method = FindMethod(entry.owner.GetType(), entry.method, 0);
                    if (method is null)
                    {
                        Debug.LogError($"Trying to Invoke method: {entry.owner.GetType().Name}.{entry.method} couldn't be called.");
                        entry.cancelled = true;
                    }
                    else
                    {
                        Call(entry.owner, entry.method);
                    }
                }
            }
            Invokes.RemoveAll(e => e.cancelled);
        }

        private static void RunTriggers()
        {
            var colliders = new List<CircleCollider2D>();
            foreach (var go in Objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go.components)
                    {
                        if (c is CircleCollider2D circle && circle.enabled)
                        {
                            colliders.Add(circle);
                        }
                    }
                }
            }
            var now = new List<(CircleCollider2D a, CircleCollider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!ReferenceEquals(a.go, b.go) && Vector2.Distance(a.transform.position, b.transform.position)
                        <= a.radius * Math.Abs(a.transform.lossyScale.x) + b.radius * Math.Abs(b.transform.lossyScale.x))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in Contacts.ToArray())
            {
                if (!now.Exists(p => Same(p, pair)))
                {
                    Contacts.RemoveAll(p => Same(p, pair));
                    SendTrigger(pair.a.go, "OnTriggerExit2D", pair.b);
                    SendTrigger(pair.b.go, "OnTriggerExit2D", pair.a);
                }
            }
            foreach (var pair in now)
            {
                if (!Contacts.Exists(p => Same(p, pair)))
                {
                    Contacts.Add(pair);
                    SendTrigger(pair.a.go, "OnTriggerEnter2D", pair.b);
                    SendTrigger(pair.b.go, "OnTriggerEnter2D", pair.a);
                }
            }
        }

        /// <summary>
        /// A deactivated object leaves its contacts at once (exit sent), as in the engine's physics, so an object
        /// shown again in the same frame starts a new contact.
        /// </summary>
        private static void DropContacts(GameObject go)
        {
            foreach (var pair in Contacts.FindAll(p => ReferenceEquals(p.a.go, go) || ReferenceEquals(p.b.go, go)))
            {
                Contacts.RemoveAll(p => Same(p, pair));
                SendTrigger(pair.a.go, "OnTriggerExit2D", pair.b);
                SendTrigger(pair.b.go, "OnTriggerExit2D", pair.a);
            }
        }

        private static bool Same((CircleCollider2D a, CircleCollider2D b) p, (CircleCollider2D a, CircleCollider2D b) q) =>
            ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b);

        private static void SendTrigger(GameObject go, string method, Collider2D other)
        {
            if (!go.destroyed)
            {
                foreach (var mb in Scripts(go))
                {
                    Call(mb, method, other);
                }
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, rate = rate });

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var e in Invokes)
            {
                if (ReferenceEquals(e.owner, owner) && (method is null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                    Coroutines.Remove(c);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.done || (c.endOfFrame > 0) != endOfFrame)
                {
                    continue;
                }
                if (endOfFrame ? c.endOfFrame <= _frame : c.lastStep != _frame && Ready(c))
                {
                    c.endOfFrame = 0;
                    Step(c);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            try
            {
                return c.ready is null || c.ready();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Finish(c);
                return false;
            }
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine c)
        {
            c.ready = null;
            c.lastStep = _frame;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        c.ready = () => Time.time >= until;
                        return;
                    case WaitForEndOfFrame:
                        c.endOfFrame = _inEndOfFrame ? _frame + 1 : Math.Max(_frame, 1);
                        return;
                    case Coroutine nested:
                        if (!nested.done)
                        {
                            c.ready = () => nested.done;
                            return;
                        }
                        break;
                    case CustomYieldInstruction custom:
                        if (!Ready(c, () => !custom.keepWaiting))
                        {
                            return;
                        }
                        break;
                    case AsyncOperation op:
                        if (!op.isDone)
                        {
                            c.ready = () => op.isDone;
                            return;
                        }
                        break;
                    case IEnumerator inner:
                        c.stack.Push(inner);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>Evaluates a wait condition now; when not yet true, keeps it for later frames.</summary>
        private static bool Ready(Coroutine c, Func<bool> condition)
        {
            c.ready = condition;
            if (Ready(c))
            {
                c.ready = null;
                return !c.done;
            }
            return false;
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            Coroutines.Remove(c);
        }

        // ---- reflection ----

        internal static object CallRequired(MonoBehaviour mb, string method)
        {
            var m = FindMethod(mb.GetType(), method, 0) ?? throw new MissingMethodException(mb.GetType().Name, method);
            return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>Calls a lifecycle method by name if the behaviour has one; an exception is logged.</summary>
        private static void Call(MonoBehaviour mb, string method, object argument = null)
        {
            var m = FindMethod(mb.GetType(), method, argument is null ? 0 : 1);
            try
            {
                m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, argument is null ? null : new[] { argument }, null);
            }
            catch (Exception e)
            {
                Debug.LogError($"{mb.GetType().Name}.{method}: {e}");
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (!Methods.TryGetValue(key, out var found))
            {
                for (var t = type; found is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = Array.Find(t.GetMethods(AnyInstance), m => m.Name == name && m.GetParameters().Length == parameters);
                }
                Methods[key] = found;
            }
            return found;
        }

        private static FieldInfo FindField(object target, string fieldName)
        {
            for (var t = target.GetType(); t is not null; t = t.BaseType)
            {
                var f = t.GetField(fieldName, AnyInstance);
                if (f is not null)
                {
                    return f;
                }
            }
            throw new ArgumentException($"{target.GetType().Name} has no field {fieldName}.");
        }

        private static void Guard(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError($"{what}: {e}");
            }
        }
    }
}
