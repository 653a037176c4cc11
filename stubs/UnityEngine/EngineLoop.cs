// Stand-in for the Unity player's loop: the message order (Awake, OnEnable, Start, FixedUpdate,
// Update, coroutines, LateUpdate, OnDisable, OnDestroy), 2D trigger messages, visibility messages,
// deferred Destroy and scene loading by name from what the host registers. The host and the tests
// call Step() for each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<MonoBehaviour> invokers = new HashSet<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static int building;
        internal static string pendingScene;
        public static string activeScene { get; private set; }
        /// <summary>
        /// Each frame is exactly this many real seconds, so deltaTime is 0.02 × timeScale every
        /// frame, unlike Unity, where it follows how long the frame really took.
        /// </summary>
        public static readonly float frameTime = 0.02f;

        // The host registers each scene by name with the code that builds its objects.
        public static void RegisterScene(string sceneName, Action build) { scenes[sceneName] = build; }

        // Objects made inside Build get their Awake and OnEnable once the whole scene is there.
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally
            {
                building--;
                if (building == 0)
                {
                    var list = new List<MonoBehaviour>(deferred);
                    deferred.Clear();
                    foreach (var mb in list) Refresh(mb);
                }
            }
        }

        // A prefab: a template that takes no part in the scene until it is instantiated.
        public static GameObject Prefab(GameObject go)
        {
            SetAsset(go, true);
            return go;
        }

        static void SetAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (Transform child in go.transform) SetAsset(child.gameObject, asset);
        }

        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            Debug.Write("[scene] loading " + sceneName);
            foreach (var go in objects.ToArray())
                if (!go.persistent && go.transform.parent is null) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            activeScene = sceneName;
            Build(scenes[sceneName]);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                Refresh(mb);
            }
        }

        internal static void Adopt(GameObject copy)
        {
            SetAsset(copy, false);
            HierarchyChanged(copy);
        }

        internal static void HierarchyChanged(GameObject go)
        {
            if (go == null || go.isAsset) return;
            foreach (var c in go.components.ToArray()) c.OnHierarchyChanged();
            foreach (Transform child in go.transform) HierarchyChanged(child.gameObject);
        }

        // Brings a script's messages in line with its object's state: Awake once when its object is
        // first active, OnEnable/OnDisable as it turns on and off, Start queued for the next update.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.go.isAsset || mb.destroyed) return;
            if (building > 0) { if (!deferred.Contains(mb)) deferred.Add(mb); return; }
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            bool on = active && mb.enabled;
            if (on && !mb.enabledState)
            {
                mb.enabledState = true;
                Messages.Send(mb, "OnEnable");
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
            }
            else if (!on && mb.enabledState)
            {
                mb.enabledState = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!active) mb.StopAllCoroutines();
        }

        internal static void QueueDestroy(Object o)
        {
            if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parent is object) go.transform.parent.children.Remove(go.transform);
                Physics2D.Forget(go);
            }
            else if (o is MonoBehaviour mb)
            {
                if (mb.enabledState) { mb.enabledState = false; Messages.Send(mb, "OnDisable"); }
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
                mb.invocations.Clear();
                mb.destroyed = true;
                behaviours.Remove(mb);
                mb.go.components.Remove(mb);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var list = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.destroyed) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        // One frame of the player: frameTime seconds of real time, scaled by Time.timeScale.
        public static void Step()
        {
            Time.Advance(frameTime);
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            // There is no cap on fixed steps per frame, unlike Unity's Time.maximumDeltaTime. At
            // timeScale 1 the 0.02 frame equals the 0.02 fixed step, so one FixedUpdate runs each
            // frame; at 0.5 one runs every second frame.
            while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                // Time.deltaTime keeps the frame's value during FixedUpdate here, while Unity
                // returns fixedDeltaTime there. Time.time is also the frame's time, not Unity's
                // fixed-step time.
                SendAll("FixedUpdate");
                Physics2D.Simulate();
                RunStarts();
            }
            RunStarts();
            SendAll("Update");
            foreach (var c in coroutines.ToArray())
                if (c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
            RunInvokes();
            SendAll("LateUpdate");
            SendAll("OnRenderObject");
            Renderer.UpdateVisibility();
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
            SceneManagement.SceneManager.UpdateAsync();
        }

        static void RunInvokes()
        {
            foreach (var mb in new List<MonoBehaviour>(invokers))
            {
                if (mb.destroyed || mb.invocations.Count == 0) { invokers.Remove(mb); continue; }
                if (!mb.go.activeInHierarchy) continue;
                foreach (var inv in mb.invocations.ToArray())
                {
                    if (Time.time < inv.next || !mb.invocations.Contains(inv)) continue;
                    inv.next += inv.repeat;
                    try { inv.method.Invoke(mb, null); }
                    catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }

        // Runs frames until the given seconds of game time have passed (or, with time stopped,
        // the same number of frames).
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        // Clears every object, scene and timer: a new player start, for tests.
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent is null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokers.Clear();
            destroyQueue.Clear();
            startQueue.Clear();
            deferred.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = null;
            Time.Reset();
            Physics2D.Reset();
            SceneManagement.SceneManager.Reset();
        }

        // The scripts of the running scene, for the host's display.
        public static IEnumerable<GameObject> Objects()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && !go.isAsset) yield return go;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This advances only by frameTime per stepped frame, unlike Unity's, which follows the
        /// wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        internal static float fixedAccumulator;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedAccumulator = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static event Action<string> logged;
        public static void Log(object message) { Write(message?.ToString()); }
        public static void LogError(object message) { Write("ERROR: " + message); }
        public static void LogException(Exception e) { Write("EXCEPTION: " + e); }

        internal static void Write(string line)
        {
            if (logged != null) logged(line);
            else Console.WriteLine(line);
        }
    }
}
