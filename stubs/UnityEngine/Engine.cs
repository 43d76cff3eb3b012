// The engine stand-in's own frame loop (not a Unity type): it does what the engine does between frames,
// calling the scripts' messages by name, running coroutines and Invokes, destroying at end of frame and
// loading scenes, whose objects the host creates through SceneBuilder.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const string DontDestroyScene = "DontDestroyOnLoad";

        /// <summary>Set by the host: creates the objects of the named scene when it loads.</summary>
        public static Action<string> SceneBuilder;

        internal static event Action PhysicsStep;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<SceneLoad> sceneLoads = new List<SceneLoad>();
        static readonly List<GameObject> pendingAwake = new List<GameObject>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static int deferDepth;
        static string loadingScene;
        static float fixedAccumulator;
        static bool quit;

        internal static string activeScene = "";
        internal static int frameCount;
        internal static float time, deltaTime, unscaledTime, unscaledDeltaTime, fixedTime, levelLoadTime;
        internal static float timeScale = 1f, fixedDeltaTime = 0.02f;
        internal static bool inFixedStep;

        class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

        class SceneLoad { public string name; public SceneManagement.LoadSceneMode mode; public AsyncOperation op; }

        // ---- the loop ----

        /// <summary>Runs frames of 1/60 s for the given seconds, or until the condition holds or the game quits; true if the condition held.</summary>
        public static bool Run(float seconds, Func<bool> until = null, bool realtime = true)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            const float dt = 1f / 60f;
            Stopwatch clock = Stopwatch.StartNew();
            for (float t = 0; t < seconds && !quit; t += dt)
            {
                if (until != null && until()) return true;
                Step(dt);
                if (realtime)
                {
                    int wait = (int)((t + dt) * 1000 - clock.ElapsedMilliseconds);
                    if (wait > 0) Thread.Sleep(wait);
                }
            }
            return until != null && until();
        }

        /// <summary>One frame: Start, FixedUpdate steps, Update, Invokes, coroutines, LateUpdate, end of frame.</summary>
        public static void Step(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Unity clamps a frame's delta to Time.maximumDeltaTime, but no cap applies here. For
            // example, Step(1f) at scale 1 adds a whole second to time, and the loop below then
            // runs 50 fixed steps of 0.02 in that one frame.
            deltaTime = dt * timeScale;
            time += deltaTime;
            RunStarts();
            fixedAccumulator += deltaTime;
            while (fixedAccumulator >= fixedDeltaTime)
            {
                fixedAccumulator -= fixedDeltaTime;
                fixedTime += fixedDeltaTime;
                inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    PhysicsStep?.Invoke();
                    ResumeCoroutines(co => co.waitingOn is WaitForFixedUpdate);
                }
                finally { inFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(co => IsReady(co));
            context.Drain();
            Broadcast("LateUpdate");
            ResumeCoroutines(co => co.waitingOn is WaitForEndOfFrame);
            RunDestroys();
            RunSceneLoads();
        }

        /// <summary>Destroys every object, the persistent ones too, and forgets all pending work: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            pendingAwake.Clear();
            activeScene = "";
            quit = false;
            timeScale = 1f;
        }

        internal static void Quit() { quit = true; }

        public static SynchronizationContext MainThread { get { return context; } }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            go.scene = loadingScene ?? activeScene;
            objects.Add(go);
            if (deferDepth > 0) pendingAwake.Add(go);
        }

        /// <summary>A blank asset (a prefab or placeholder): in no scene, found by no lookup, never updated; Instantiate clones it into the scene.</summary>
        public static GameObject Asset(string name) { return new GameObject(name, true) { blank = true }; }

        /// <summary>A blank placeholder in the scene, for content that was not written: it answers any
        /// GetComponent with a new component of the asked type, and any Find with a new blank child.</summary>
        public static GameObject Blank(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name) { blank = true };
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Set by the host: fills the references of a script added to a blank placeholder.</summary>
        public static Action<Component> BlankFiller;

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0) { if (!pendingAwake.Contains(c.gameObject)) pendingAwake.Add(c.gameObject); return; }
            if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void BeginDefer() { deferDepth++; }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            List<GameObject> list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (GameObject go in list)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) if (!c.awoken) Activate(c);
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    foreach (GameObject g in ActiveSubtree(child.gameObject)) yield return g;
        }

        // Called after an object's activeInHierarchy changed: OnEnable (Awake first, once) or OnDisable below it.
        internal static void HierarchyActivation(GameObject root, bool nowActive)
        {
            foreach (GameObject go in ActiveSubtree(root).ToList())
                foreach (Component c in go.components.ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    if (nowActive) Activate(mb);
                    else
                    {
                        if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                        StopCoroutines(mb, null);
                    }
                }
        }

        internal static void SetEnabledState(Behaviour b, bool enabled)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null) return;
            if (enabled) Activate(mb);
            else if (mb.awoken) Send(mb, "OnDisable");
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = destroyQueue.Where(d => d.Value <= time).ToList();
            foreach (var d in due) destroyQueue.Remove(d);
            foreach (var d in due) if (!d.Key.destroyed) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                pendingAwake.Remove(go);
            }
            else if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            else if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
                StopCoroutines(mb, null);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method on a script, as the engine does, logging what it throws; true if the script has it.</summary>
        internal static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        static IEnumerable<MonoBehaviour> LiveScripts()
        {
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is MonoBehaviour mb && !mb.destroyed) yield return mb;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveScripts().ToList())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in LiveScripts().ToList())
                if (mb.awoken && !mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        /// <summary>Sends a message to every script on the object, as the engine does for physics and SendMessage.</summary>
        internal static void SendToObject(GameObject go, string message, object[] args)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Send(mb, message, args);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.due <= time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                if (!Send(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (routine == null || c.root == routine)).ToList()) StopCoroutine(co);
        }

        static bool IsReady(Coroutine co)
        {
            object w = co.waitingOn;
            if (w is WaitForSeconds s) return time >= co.waitStart + s.seconds;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            return co.lastFrame < frameCount;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { StopCoroutine(co); continue; }
                if (ready(co)) Advance(co);
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (a nested routine or a custom yield) runs inside it.
        static void Advance(Coroutine co)
        {
            co.lastFrame = frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                IEnumerator e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); StopCoroutine(co); return; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                co.waitStart = time;
                return;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            BeginDefer();
            try
            {
                GameObject clone = CloneTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                    CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                return map[original];
            }
            finally { EndDefer(); }
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, blank = source.blank };
            if (source.transform is RectTransform rect) go.RectTransform().CopyLayout(rect);
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(Object) && !f.IsInitOnly && !f.IsNotSerialized) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // References inside the cloned hierarchy point at the clones; arrays, lists and serializable data are copied.
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // Delegates are shared with the original here. Unity does not serialize them, so its
            // clone keeps the field's initial value.
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate) return value;
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && !(value is IEnumerable))
            {
                object copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            // Anything else, such as a Dictionary, is shared by reference between the original and
            // the clone. Unity does not serialize dictionaries, so its clone keeps the value the
            // field was initialised with.
            return value;
        }

        // ---- scenes ----

        internal static AsyncOperation QueueSceneLoad(string name, SceneManagement.LoadSceneMode mode)
        {
            SceneLoad load = new SceneLoad { name = name, mode = mode, op = new AsyncOperation() };
            sceneLoads.Add(load);
            return load.op;
        }

        static void RunSceneLoads()
        {
            List<SceneLoad> loads = sceneLoads.ToList();
            sceneLoads.Clear();
            foreach (SceneLoad load in loads) LoadNow(load);
        }

        static void LoadNow(SceneLoad load)
        {
            if (load.mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (GameObject go in objects.Where(g => g.transform.parent == null && g.scene != DontDestroyScene).ToList()) DestroyNow(go);
                activeScene = load.name;
                levelLoadTime = time;
            }
            loadingScene = load.name;
            BeginDefer();
            try { SceneBuilder?.Invoke(load.name); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingScene = null; EndDefer(); }
            load.op.Complete();
            SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(load.name), load.mode);
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }

            public void Drain()
            {
                int n = queue.Count;
                KeyValuePair<SendOrPostCallback, object> item;
                while (n-- > 0 && queue.TryDequeue(out item))
                {
                    try { item.Key(item.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
