// Stand-in for the Unity engine (headless): the player loop, the life cycle, coroutines and
// scenes. Tests step it with simulated time; the example runs it in real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simplified player loop on simulated time. Each Step drains posted actions, then runs
    /// pending Start calls, Update, coroutines, LateUpdate and end-of-frame coroutines, then queued
    /// destroys and any scene change. Unlike Unity, there is no FixedUpdate, physics or rendering.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Queue<Action> mainQueue = new Queue<Action>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static string pendingScene;

        public static bool Quit { get; internal set; }
        public static int FrameCount { get; private set; }
        public static Action AfterFrame;

        /// <summary>Forgets every object and scene, for a fresh start (tests).</summary>
        public static void Reset()
        {
            lock (mainQueue) mainQueue.Clear();
            // Objects made while others are destroyed (a singleton asked for in OnDestroy) go too.
            for (int pass = 0; pass < 10 && roots.Count > 0; pass++)
                foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            destroyQueue.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            sceneBuilders.Clear();
            pendingScene = null;
            Quit = false;
            Time.time = 0;
            Time.deltaTime = 0;
            FrameCount = 0;
            Application.Reset();
            Input.Reset();
            Screen.Reset();
        }

        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Queues work for the main loop; safe from any thread.</summary>
        public static void Post(Action action)
        {
            lock (mainQueue) mainQueue.Enqueue(action);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return roots.ToArray();
        }

        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>(includeInactive))
                    all.Add(t.gameObject);
            return all;
        }

        // ---- life cycle ----

        internal static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.awoken) return;
            b.awoken = true;
            CallMethod(b, "Awake", null);
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallEnable(b);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.enabledCalled) return;
            b.enabledCalled = true;
            CallMethod(b, "OnEnable", null);
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            CallMethod(b, "OnDisable", null);
        }

        /// <summary>Runs Awake and OnEnable through a subtree that has just become active.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                if (!b.awoken) Awaken(b);
                else if (b.enabled) CallEnable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken) CallDisable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
                roots.Remove(go);
                return;
            }
            Component c = obj as Component;
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses and
            // logs an error.
            if (c is Transform) { DestroyNow(c.gameObject); return; }
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken)
                {
                    CallDisable(b);
                    CallMethod(b, "OnDestroy", null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken && !c.destroyed) CallMethod(b, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            (Type, string, int) key = (type, name, maxParams);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message method by name, as Unity's messages do; returns whether one existed.</summary>
        internal static bool CallMethod(Component c, string name, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : new object[0];
            try
            {
                object ret = m.Invoke(c, args);
                IEnumerator routine = ret as IEnumerator;
                if (routine != null && c is MonoBehaviour && name == "Start") ((MonoBehaviour)c).StartCoroutine(routine);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            owner.coroutines.Add(co);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour owner, string method, float time)
        {
            yield return new WaitForSeconds(time);
            CallMethod(owner, method, null);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || co.stopped) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; continue; }
                if (co.Ready(endOfFrame)) co.Advance();
            }
            coroutines.RemoveAll(c => c.finished || c.stopped);
        }

        // ---- frames ----

        /// <summary>Runs one frame that advances the clock by deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // timeScale is not applied, so Time.time advances by the full deltaTime, whereas Unity
            // scales it; unscaledDeltaTime therefore equals deltaTime.
            Time.time += deltaTime;
            FrameCount++;
            Input.BeginFrame();
            for (;;)
            {
                Action a = null;
                lock (mainQueue) if (mainQueue.Count > 0) a = mainQueue.Dequeue();
                if (a == null) break;
                try { a(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            RunStarts();
            foreach (Behaviour b in ActiveBehaviours()) if (b.started) CallMethod(b, "Update", null);
            RunCoroutines(false);
            RunStarts();
            foreach (Behaviour b in ActiveBehaviours()) if (b.started) CallMethod(b, "LateUpdate", null);
            RunCoroutines(true);
            EndFrame();
            Input.EndFrame();
            if (AfterFrame != null) AfterFrame();
        }

        /// <summary>Steps frames of dt seconds until seconds of simulated time have passed.</summary>
        public static void Run(float seconds, float dt = 0.05f)
        {
            float end = Time.time + seconds - dt * 0.5f;
            while (Time.time < end && !Quit) Step(dt);
        }

        /// <summary>Steps frames until the condition holds, giving real time to I/O; false on time-out.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float dt = 0.05f)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > limit || Quit) return false;
                Step(dt);
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Runs the loop in real time until Application.Quit.</summary>
        public static void RunRealtime(float frameSeconds = 1f / 30f)
        {
            DateTime last = DateTime.UtcNow;
            while (!Quit)
            {
                DateTime now = DateTime.UtcNow;
                float dt = (float)(now - last).TotalSeconds;
                last = now;
                Step(Math.Max(dt, 0.001f));
                int sleep = (int)((frameSeconds - (DateTime.UtcNow - now).TotalSeconds) * 1000);
                if (sleep > 0) Thread.Sleep(sleep);
            }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in list)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    CallMethod(b, "Start", null);
                }
            }
        }

        static List<Behaviour> ActiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject root in roots.ToArray()) Gather(root, list);
            return list;
        }

        static void Gather(GameObject go, List<Behaviour> list)
        {
            if (!go.m_Active || go.destroyed) return;
            foreach (Component c in go.components)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled && b.awoken && !b.destroyed) list.Add(b);
            }
            foreach (Transform child in go.transform.children) Gather(child.gameObject, list);
        }

        static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            // A scene load runs at the end of the frame: roots not marked persistent are
            // destroyed, then the action given to RegisterScene builds the scene. Unity instead
            // loads scenes from its build list.
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject go in roots.ToArray())
                    if (!go.persistent) DestroyNow(go);
                Action builder;
                if (sceneBuilders.TryGetValue(name, out builder)) builder();
                else Debug.LogError("Scene '" + name + "' is not registered");
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal bool stopped;
        object waitFor;
        float resumeAt;
        bool started;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
            if (waitFor is Coroutine) return ((Coroutine)waitFor).finished || ((Coroutine)waitFor).stopped;
            if (waitFor is WWW) return ((WWW)waitFor).isDone;
            if (waitFor is AsyncOperation) return ((AsyncOperation)waitFor).isDone;
            // WaitForFixedUpdate falls through to here, so it resumes next frame like a null
            // yield; Unity waits for the next physics step.
            return true;
        }

        internal void Advance()
        {
            while (stack.Count > 0)
            {
                if (stopped) return;
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    finished = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null && !(current is WWW))
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = current;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) resumeAt = Time.time + wait.seconds;
                return;
            }
            finished = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// progress is only 0 or 1 here, while Unity reports intermediate values during loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return Engine.FrameCount; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
