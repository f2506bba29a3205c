// Stand-in for Unity's player loop (not Unity API): the example host calls RunFrame once a frame.
// A frame runs scene loads, Start, FixedUpdate with the physics step, Update, coroutines,
// deferred destroys, UI layout and the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal const int DontDestroyOnLoadScene = -1;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly List<(int index, SceneManagement.LoadSceneMode mode)> loads = new List<(int, SceneManagement.LoadSceneMode)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int building, sceneBeingBuilt, fixedSteps, endOfFrame = -1;
        static double fixedTimeLeft;
        internal static bool quitRequested;

        /// <summary>Set once Application.Quit has run; the host stops then.</summary>
        public static bool QuitRequested => quitRequested;

        /// <summary>Forgets every object, coroutine and input, as at the start of a new player.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            loads.Clear();
            fixedSteps = 0;
            fixedTimeLeft = 0;
            endOfFrame = -1;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Cursor.visible = true;
            PlayerPrefs.Load();
        }

        /// <summary>Marks a root object as a prefab asset: it never runs and only Instantiate copies it.</summary>
        public static GameObject MakePrefab(GameObject gameObject)
        {
            gameObject.asset = true;
            return gameObject;
        }

        /// <summary>Runs a builder, then wakes what it made, as a scene load does after deserialising.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0)
                foreach (var go in LiveObjects())
                    WakeTree(go);
        }

        /// <summary>Every live object of the loaded scenes, in the order they were made.</summary>
        public static IEnumerable<GameObject> SceneObjects => LiveObjects();

        internal static List<GameObject> LiveObjects() => objects.Where(go => !go.destroyed && !go.IsAsset).ToList();

        internal static void Register(GameObject go)
        {
            go.scene = sceneBeingBuilt;
            objects.Add(go);
        }

        internal static void OnComponentAdded(Component component)
        {
            if (building == 0 && component is Behaviour behaviour && !component.gameObject.IsAsset && component.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (building > 0 || go.IsAsset || go.destroyed || go.activeInHierarchy == wasActive)
                return;
            if (go.activeInHierarchy)
            {
                foreach (var behaviour in go.GetComponentsInChildren<Behaviour>())
                    if (!behaviour.awoken) Wake(behaviour);
                    else if (behaviour.enabled) Send(behaviour, "OnEnable");
            }
            else
            {
                foreach (var behaviour in go.GetComponentsInChildren<Behaviour>(true))
                    if (behaviour.awoken && behaviour.enabled) Send(behaviour, "OnDisable");
                coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (building > 0 || go.IsAsset)
                return;
            foreach (var behaviour in go.GetComponentsInChildren<Behaviour>())
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                    Wake(behaviour);
        }

        static void Wake(Behaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
            if (behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnEnable");
        }

        /// <summary>Calls a Unity message on a component if its script declares it.</summary>
        internal static object Send(Component target, string message, params object[] args)
        {
            // Methods are matched by name and exact parameter count, so a handler with a different
            // number of parameters is not called. Unity, for instance, also calls an
            // OnCollisionEnter declared without its Collision parameter.
            var key = (target.GetType(), message, args.Length);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            if (method == null)
                return null;
            try
            {
                var result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour owner)
                    StartCoroutine(owner, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static List<Behaviour> ActiveBehaviours() =>
            LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();

        static void Broadcast(string message)
        {
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour && behaviour.awoken && behaviour.started && behaviour.isActiveAndEnabled)
                    Send(behaviour, message);
        }

        static void StartPending()
        {
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour && behaviour.awoken && !behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
        }

        /// <summary>Sends a message to every live script, such as OnApplicationQuit.</summary>
        internal static void SendToAll(string message)
        {
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour && behaviour.awoken)
                    Send(behaviour, message);
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            LoadScenes();
            // Frame time is fixed at 1/targetFrameRate, or at 0.02 s when no rate is set, whatever
            // real time has passed. Unity measures how long each frame took.
            float frame = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 0.02f;
            Time.unscaledDeltaTime = frame;
            Time.unscaledTime += frame;
            float delta = Time.deltaTime = frame * Time.timeScale;
            Time.time += delta;

            StartPending();
            fixedTimeLeft += delta;
            while (Time.timeScale > 0 && fixedTimeLeft >= Time.fixedDeltaTime - 1e-5)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Resume(c => c.waitingFor is WaitForFixedUpdate && c.resumeFrame <= fixedSteps);
            }
            Time.deltaTime = delta;

            StartPending();
            Broadcast("Update");
            Resume(c => c.resumeFrame <= Time.frameCount && c.waitingFor switch
            {
                WaitForSeconds w => Time.time >= c.resumeTime,
                WaitForSecondsRealtime w => Time.unscaledTime >= c.resumeTime,
                WaitUntil w => w.predicate(),
                Coroutine other => other.done,
                WaitForFixedUpdate or WaitForEndOfFrame => false,
                _ => true
            });
            // No LateUpdate is broadcast in this loop. Unity calls LateUpdate after Update and the
            // coroutines.
            DestroyDue();
            foreach (var grid in ActiveBehaviours().OfType<UI.GridLayoutGroup>())
                if (grid.isActiveAndEnabled)
                    grid.Rebuild();
            endOfFrame = Time.frameCount;
            Resume(c => c.waitingFor is WaitForEndOfFrame && c.resumeFrame <= Time.frameCount);
            endOfFrame = -1;
            Input.EndFrame();
        }

        static void LoadScenes()
        {
            while (loads.Count > 0)
            {
                var (index, mode) = loads[0];
                loads.RemoveAt(0);
                if (mode == SceneManagement.LoadSceneMode.Single)
                    foreach (var go in LiveObjects().Where(go => go.transform.parent == null && go.scene != DontDestroyOnLoadScene))
                        DestroyNow(go);
                int previous = sceneBeingBuilt;
                sceneBeingBuilt = index;
                Build(SceneManagement.SceneManager.Builder(index));
                sceneBeingBuilt = mode == SceneManagement.LoadSceneMode.Single ? index : previous;
            }
        }

        internal static void RequestLoad(int index, SceneManagement.LoadSceneMode mode) => loads.Add((index, mode));

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.owner && coroutine.owner.gameObject.activeInHierarchy && ready(coroutine))
                    Step(coroutine);
            coroutines.RemoveAll(c => c.done || !c.owner);
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                while (coroutine.stack.Count > 0)
                {
                    var routine = coroutine.stack.Peek();
                    if (!routine.MoveNext())
                    {
                        coroutine.stack.Pop();
                        continue;
                    }
                    if (routine.Current is IEnumerator nested)
                    {
                        coroutine.stack.Push(nested);
                        continue;
                    }
                    coroutine.waitingFor = routine.Current;
                    coroutine.resumeFrame = Time.frameCount + 1;
                    switch (routine.Current)
                    {
                        case WaitForSeconds w: coroutine.resumeTime = Time.time + w.seconds; break;
                        case WaitForSecondsRealtime w: coroutine.resumeTime = Time.unscaledTime + w.seconds; break;
                        case WaitForFixedUpdate: coroutine.resumeFrame = fixedSteps + 1; break;
                        case WaitForEndOfFrame: coroutine.resumeFrame = endOfFrame == Time.frameCount ? Time.frameCount + 1 : Time.frameCount; break;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            coroutine.done = true;
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target)
                destroys.Add((target, delay <= 0 ? float.MinValue : Time.time + delay));
        }

        static void DestroyDue()
        {
            foreach (var due in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.target);
            }
            objects.RemoveAll(go => go.destroyed);
        }

        static void DestroyNow(Object target)
        {
            if (!target)
                return;
            // Destroyed scripts get no OnDisable or OnDestroy here. Unity calls both before an
            // object goes away.
            if (target is GameObject go)
            {
                foreach (var transform in go.transform.SelfAndDescendants())
                {
                    transform.gameObject.destroyed = true;
                    transform.gameObject.components.ForEach(c => c.destroyed = true);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (target is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
                target.destroyed = true;
            coroutines.RemoveAll(c => !c.owner);
        }
    }
}
