// Stand-in for Unity's engine: the player loop. Engine is the one class with the API that only the
// stand-in has (stepping frames, registering scene builders, making prefabs, input, animation events,
// the data folder); the rest of this file is the life cycle that Unity runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Seconds of game time per frame (fixed, so runs repeat exactly).</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>Every line Debug.Log* printed, in order.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Set by Application.Quit once OnApplicationQuit has run.</summary>
        public static bool QuitRequested;
        /// <summary>Where Application.persistentDataPath points.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "persistent");
        /// <summary>Whether Application.internetReachability says the network is reachable (env UNITY_INTERNET_REACHABILITY=NotReachable: not).</summary>
        public static bool InternetReachable = Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY") != "NotReachable";
        /// <summary>Prints Debug.Log* lines to the console as they come.</summary>
        public static bool Echo = true;

        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData ActiveScene;
        static SceneData ddol, building;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, float rate, MonoBehaviour mb, string name, Action act)> timers = new List<(float, float, MonoBehaviour, string, Action)>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(string name, LoadSceneMode mode, int frames, AsyncOperation op)> loads = new List<(string, LoadSceneMode, int, AsyncOperation)>();
        static readonly Dictionary<(Animator, string), List<(float delay, string message)>> animEvents = new Dictionary<(Animator, string), List<(float, string)>>();
        static bool endOfFramePhase;

        static Engine() { Reset(); }

        /// <summary>Registers the builder of a scene; its build index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders.RemoveAll(b => b.name == name);
            builders.Add((name, build));
        }

        /// <summary>Destroys every object and scene and sets time, input and caches back, keeping the scene builders.</summary>
        public static void Reset()
        {
            foreach (var s in Scenes.ToList()) foreach (var r in s.roots.ToList()) DestroyQuiet(r);
            if (ddol != null) foreach (var r in ddol.roots.ToList()) DestroyQuiet(r);
            Scenes.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroy.Clear(); loads.Clear(); animEvents.Clear();
            SceneManager.ClearEvents();
            Time.Reset(); Input.Clear(); Resources.Clear(); PlayerPrefs.Clear(); Random.InitState(Guid.NewGuid().GetHashCode()); // each start differs, as in Unity
            ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, built = true, loaded = true };
            ActiveScene = new SceneData { name = "", buildIndex = -1, built = true, loaded = true };
            Scenes.Add(ActiveScene);
            QuitRequested = false;
            Logs.Clear();
        }

        /// <summary>Loads a scene now, as the player does with its first scene.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (SceneIndex(name) < 0) { SceneManager.LoadScene(name, mode); return; }
            PerformLoad(name, mode);
            FlushDestroys();
            // The player's window has the focus from the start.
            foreach (var mb in behaviours.ToList().Where(m => !m._destroyed && m.gameObject.activeInHierarchy)) Call(mb, "OnApplicationFocus", new object[] { true });
        }

        /// <summary>Makes a prefab: an object that belongs to no scene and gets no life cycle. Children set under it are prefab parts too.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name, false) { _prefab = true };
            return go;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.BeginFrame(FrameTime);
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                foreach (var mb in Running()) Call(mb, "FixedUpdate");
                Physics2D.Step();
                Resume(c => c.waitOn is WaitForFixedUpdate);
                Time.EndFixed();
            }
            RunTimers();
            foreach (var mb in Running()) Call(mb, "Update");
            Resume(c => Ready(c));
            foreach (var mb in Running()) Call(mb, "LateUpdate");
            endOfFramePhase = true;
            Resume(c => c.waitOn is WaitForEndOfFrame && c.readyFrame <= Time.frameCount);
            endOfFramePhase = false;
            // Objects destroyed during the frame are removed only here, after the end-of-frame
            // coroutines have run. Unity removes them after the Update loop and before rendering.
            // So a WaitForEndOfFrame coroutine here can still see an object that Unity would
            // already have destroyed.
            FlushDestroys();
            RunLoads();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of unscaled time, or until Application.Quit.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Has GetKeyDown / GetKey answer true for the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);
        /// <summary>Sets the mouse position; a button pressed or released in the next frame.</summary>
        public static void Mouse(Vector3 position, int button = -1, bool down = true) => Input.SetMouse(position, button, down);
        /// <summary>Sets an axis (Input.GetAxis) until it is set again.</summary>
        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        /// <summary>Has the animator send a message to its object some time after the trigger is set (an animation event).</summary>
        public static void OnTrigger(Animator animator, string trigger, float delay, string message)
        {
            if (!animEvents.TryGetValue((animator, trigger), out var list)) animEvents[(animator, trigger)] = list = new List<(float, string)>();
            list.Add((delay, message));
        }

        /// <summary>Adds a listener to an event that Instantiate carries over to the copy, as a persistent listener set in a scene.</summary>
        public static void Wire(UnityEngine.Events.UnityEventBase evt, Object target, string method, object argument = null) =>
            evt.persistent.Add((target, method, argument));

        // ---- engine internals ----

        internal static void TriggerSet(Animator animator, string trigger)
        {
            if (!animEvents.TryGetValue((animator, trigger), out var list)) return;
            foreach (var (delay, message) in list)
                timers.Add((Time.time + delay, -1, null, null, () => { if (animator) animator.gameObject.SendMessage(message); }));
        }

        // A copy's animator plays the same animations, with their events.
        internal static void CopyAnimationEvents(Animator from, Animator to)
        {
            foreach (var key in animEvents.Keys.Where(k => k.Item1 == from).ToList()) animEvents[(to, key.Item2)] = animEvents[key];
        }

        internal static int SceneIndex(string name) => builders.FindIndex(b => b.name == name);
        internal static string SceneName(int index) => index >= 0 && index < builders.Count ? builders[index].name : "#" + index;

        internal static void Register(GameObject go)
        {
            go._scene = building ?? ActiveScene;
            go._scene.roots.Add(go);
        }
        internal static void Unroot(GameObject go) { go._scene?.roots.Remove(go); go._scene = null; }
        internal static void Reroot(GameObject go, GameObject oldRoot)
        {
            go._prefab = oldRoot._prefab;
            if (!oldRoot._prefab) { go._scene = oldRoot._scene ?? ActiveScene; go._scene.roots.Add(go); }
        }
        internal static RectTransform MakeRect(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform { _gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (var c in old._children) { c._parent = rt; rt._children.Add(c); }
            go._components[0] = rt;
            return rt;
        }

        internal static void DontDestroy(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null) return;
            go = go.Root;
            if (go._scene == null || go._scene == ddol) return;
            go._scene.roots.Remove(go);
            go._scene = ddol;
            ddol.roots.Add(go);
        }

        static IEnumerable<SceneData> AllScenes() => Scenes.Append(ddol);
        internal static IEnumerable<GameObject> LiveObjects() =>
            AllScenes().Where(s => s.built).SelectMany(s => s.roots.ToList()).SelectMany(r => r.transform.SelfAndDescendants(true)).Select(t => t.gameObject).Where(g => !g._destroyed);
        internal static IEnumerable<Object> LiveComponents(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.Loaded(type);
            return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g._components)
                .Where(c => !c._destroyed && type.IsInstanceOfType(c)).Cast<Object>()
                .Concat(type.IsAssignableFrom(typeof(GameObject)) ? LiveObjects().Where(g => includeInactive || g.activeInHierarchy) : Enumerable.Empty<Object>());
        }
        internal static GameObject FindByName(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in AllScenes().SelectMany(s => s.roots).Where(r => r.name == parts[0] && r.activeInHierarchy))
                {
                    var t = r.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // ---- life cycle ----

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb._awoken || mb._destroyed) return;
            mb._awoken = true;
            behaviours.Add(mb);
            Call(mb, "Awake");
            if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (!go.IsLive) return;
            if (nowActive)
            {
                foreach (var t in go.transform.SelfAndDescendants(false).ToList())
                    foreach (var c in t.gameObject._components.ToList())
                    {
                        if (!t.gameObject.activeInHierarchy) break;
                        if (c is MonoBehaviour mb)
                        {
                            if (!mb._awoken) Wake(mb);
                            else if (mb.enabled) Call(mb, "OnEnable");
                        }
                    }
            }
            else
            {
                foreach (var t in WasActive(go.transform).ToList())
                    foreach (var c in t.gameObject._components.ToList())
                        if (c is MonoBehaviour mb && mb._awoken)
                        {
                            StopCoroutines(mb, x => true);
                            if (mb.enabled) Call(mb, "OnDisable");
                        }
            }
        }
        static IEnumerable<Transform> WasActive(Transform t)
        {
            yield return t;
            foreach (var c in t._children.ToList())
                if (c.gameObject._activeSelf)
                    foreach (var d in WasActive(c)) yield return d;
        }

        static IEnumerable<MonoBehaviour> Running() =>
            behaviours.ToList().Where(mb => mb._started && !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy);

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = behaviours.Where(mb => !mb._started && !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy).ToList();
                if (todo.Count == 0) return;
                foreach (var mb in todo)
                {
                    if (mb._started || mb._destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        internal static object Call(Object mb, string name, object[] args = null)
        {
            var type = mb.GetType();
            if (!methodCache.TryGetValue((type, name), out var methods))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                methodCache[(type, name)] = methods = list.ToArray();
            }
            int n = args?.Length ?? 0;
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == n) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 1 - n && n <= 1);
            if (method == null) return null;
            if (method.GetParameters().Length != n) args = n == 0 ? new object[] { null } : null;
            try { return method.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && !c.done && which(c)).ToList()) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c)
        {
            if (c.readyFrame > Time.frameCount) return false;
            switch (c.waitOn)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= c.waitUntil;
                case AsyncOperation op: op.Wait(); return op.isDone;
                case Coroutine other: return other.done;
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
                default: return true;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && ready(co)) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner._destroyed || co.stack.Count == 0) { co.done = true; break; }
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
                if (co.done) break;
                if (!more) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitOn = y;
                co.readyFrame = Time.frameCount + (y is WaitForEndOfFrame && !endOfFramePhase ? 0 : 1);
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        // ---- Invoke and timers ----

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate) =>
            timers.Add((Time.time + delay, rate, mb, name, null));
        internal static void CancelInvoke(MonoBehaviour mb, string name) =>
            timers.RemoveAll(t => t.mb == (object)mb && (name == null || t.name == name));

        static void RunTimers()
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                int i = timers.FindIndex(t => t.at <= Time.time + 1e-5f);
                if (i < 0) return;
                var t = timers[i];
                timers.RemoveAt(i);
                if (t.mb is null) { try { t.act(); } catch (Exception e) { Debug.LogException(e); } continue; }
                if (t.mb._destroyed) continue;
                if (t.rate >= 0) timers.Add((t.at + Mathf.Max(t.rate, FrameTime), t.rate, t.mb, t.name, null));
                Call(t.mb, t.name);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj._destroyed) return;
            if (delay <= 0) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
            else timers.Add((Time.time + delay, -1, null, null, () => ScheduleDestroy(obj, 0)));
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.transform.SelfAndDescendants(true).ToList();
                foreach (var t in all)
                    foreach (var c in t.gameObject._components.ToList()) EndBehaviour(c);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                else go._scene?.roots.Remove(go);
                foreach (var t in all) { t.gameObject._destroyed = true; foreach (var c in t.gameObject._components) c._destroyed = true; }
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                EndBehaviour(comp);
                comp.gameObject?._components.Remove(comp);
                comp._destroyed = true;
            }
            else obj._destroyed = true;
        }

        static void EndBehaviour(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb._destroyed) return;
            StopCoroutines(mb, x => true);
            CancelInvoke(mb, null);
            if (mb._awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.IsLive) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            mb._destroyed = true;
            behaviours.Remove(mb);
        }

        static void DestroyQuiet(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(true).ToList())
            {
                t.gameObject._destroyed = true;
                foreach (var c in t.gameObject._components) c._destroyed = true;
            }
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, int frames)
        {
            if (SceneIndex(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
                return null;
            }
            var op = new AsyncOperation();
            loads.Add((name, mode, frames, op));
            return op;
        }

        static void RunLoads()
        {
            if (loads.Count == 0) return;
            var l = loads[0];
            // While a queued load waits, progress sits at 0.9 and then goes straight to done.
            // Unity's asynchronous loading raises progress step by step as the scene loads.
            if (l.frames > 0) { loads[0] = (l.name, l.mode, l.frames - 1, l.op); l.op._progress = 0.9f; return; }
            loads.RemoveAt(0);
            PerformLoad(l.name, l.mode);
            FlushDestroys();
            l.op._done = true;
        }

        static void PerformLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in Scenes.ToList()) UnloadNow(s);
            var scene = new SceneData { name = name, buildIndex = SceneIndex(name) };
            Scenes.Add(scene);
            if (mode == LoadSceneMode.Single) { ActiveScene = scene; Time.LevelLoaded(); }
            building = scene;
            try { builders[scene.buildIndex].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = null; }
            scene.built = scene.loaded = true;
            foreach (var r in scene.roots.ToList())
                if (r._activeSelf && !r._destroyed) ActivationChanged(r, true);
            SceneManager.RaiseLoaded(scene, mode);
            if (mode == LoadSceneMode.Single)
                foreach (var mb in behaviours.ToList().Where(m => !m._destroyed && m.gameObject.activeInHierarchy))
                    Call(mb, "OnLevelWasLoaded", new object[] { scene.buildIndex });
        }

        static void UnloadNow(SceneData s)
        {
            foreach (var r in s.roots.ToList()) DestroyNow(r);
            s.loaded = false;
            Scenes.Remove(s);
            if (s.name != "") SceneManager.RaiseUnloaded(s);
        }

        /// <summary>
        /// The scene is unloaded at once and an already finished operation comes back, whereas
        /// Unity's asynchronous unload completes in a later frame. Unity also refuses to unload the
        /// last loaded scene, which this does not check.
        /// </summary>
        internal static AsyncOperation Unload(SceneData s)
        {
            if (s == null) return null;
            UnloadNow(s);
            if (ActiveScene == s) ActiveScene = Scenes.FirstOrDefault();
            return new AsyncOperation { _done = true };
        }

        internal static void Quit()
        {
            // Only OnApplicationQuit runs here. In Unity, quitting also tears down the objects, so
            // OnDisable and OnDestroy follow; here the behaviours stay alive and Run just stops
            // stepping.
            foreach (var mb in behaviours.ToList().Where(m => !m._destroyed)) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
