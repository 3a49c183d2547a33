// Stand-in for the game engine's player loop: lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), coroutines, end-of-frame destruction, and a
// SynchronizationContext so that awaits come back on the loop. The player and the tests call Frame().
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames on demand. Frame advances Time by the step it is given, runs posted
    /// continuations, sends Start to newly live scripts, then runs input, Update, trigger and mouse
    /// messages, coroutines, LateUpdate, due destruction and pending scene loads. Sync keeps the
    /// awoken and live sets in line with active and enabled state, sending Awake, OnEnable and
    /// OnDisable. DestroyNow sends OnDestroy.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
    }

    /// <summary>Runs posted continuations on the loop's thread, once a frame.</summary>
    public sealed class LoopSynchronizationContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        /// <summary>
        /// Runs the callback at once on whatever thread calls it; Unity's context queues a Send
        /// from another thread and waits for the main thread.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);
        internal void Run()
        {
            int count = queue.Count;
            while (count-- > 0 && queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class EngineLoop
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object, float)> pendingDestroy = new List<(Object, float)>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> live = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static LoopSynchronizationContext context;

        /// <summary>Where the player hands over what a person did: after Start, before Update, as the event system does.</summary>
        public static Action input;

        /// <summary>Makes the calling thread the loop's thread (its SynchronizationContext is set).</summary>
        public static void Init()
        {
            context = new LoopSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs one frame that advanced the clock by deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            if (context == null) Init();
            Time.deltaTime = deltaTime;
            // Time advances only by the step the caller passes, not by a measured clock as in
            // Unity.
            Time.time += deltaTime;
            Time.frameCount++;
            context.Run();
            foreach (Behaviour b in LiveBehaviours())
            {
                if (started.Add(b)) Send(b, "Start");
            }
            InputSystem.InputAction.Poll();
            input?.Invoke();
            foreach (Behaviour b in LiveBehaviours()) if (started.Contains(b)) Send(b, "Update");
            // Trigger and mouse messages come after Update here; in Unity the physics step and its
            // trigger messages run before Update.
            Physics2DEvents.Step();
            RunCoroutines();
            foreach (Behaviour b in LiveBehaviours()) if (started.Contains(b)) Send(b, "LateUpdate");
            DestroyPending();
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>The project's script execution order (Type: order, lower first; others 0), set by the player.</summary>
        public static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

        static List<Behaviour> LiveBehaviours()
            => roots.ToList().SelectMany(r => r.GetComponentsInChildren<Behaviour>()).Where(b => live.Contains(b))
                .OrderBy(b => executionOrder.TryGetValue(b.GetType(), out int order) ? order : 0).ToList();

        /// <summary>Builds objects as a scene file holds them: their scripts wake once all is wired.</summary>
        public static void Build(Action build)
        {
            Cloner.building++;
            try { build(); }
            finally { Cloner.building--; }
            foreach (GameObject root in Roots) Sync(root);
        }

        /// <summary>Destroys every object, DontDestroyOnLoad ones too (a test starts from nothing).</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots) DestroyNow(root);
            coroutines.Clear();
            pendingDestroy.Clear();
        }

        /// <summary>Sends OnApplicationQuit to every live script.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in LiveBehaviours()) Send(b, "OnApplicationQuit");
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        public static IEnumerable<GameObject> Roots => roots.ToList();

        /// <summary>Brings the lifecycle of every script under go in line with its active and enabled state.</summary>
        internal static void Sync(GameObject go)
        {
            if (go.destroyed || Cloner.building > 0) return;
            foreach (Component c in go.components.ToArray()) SyncComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        internal static void SyncComponent(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed || Cloner.building > 0) return;
            GameObject go = c.gameObject;
            if (!go.activeInHierarchy) { SetLive(b, false); return; }
            if (awoken.Add(b)) Send(b, "Awake");
            SetLive(b, b.enabled && go.activeInHierarchy && !b.destroyed);
        }

        static void SetLive(Behaviour b, bool value)
        {
            if (value == live.Contains(b)) return;
            if (value) { live.Add(b); Send(b, "OnEnable"); }
            else { live.Remove(b); Send(b, "OnDisable"); }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            }
            return messages[(type, name)] = found;
        }

        /// <summary>Calls a message method by name, as the engine does; an exception is logged, not thrown.</summary>
        public static void Send(Component c, string name, params object[] args)
        {
            MethodInfo m = args.Length == 0 ? FindMessage(c.GetType(), name) : FindMessage(c.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                if (m != null) return m;
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToList())
            {
                if ((routine == null && enumerator == null) || c == routine || c.stack.Contains(enumerator))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitingOn = current;
                if (current is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c) => c.waitingOn switch
        {
            WaitForSeconds _ => Time.time >= c.resumeAt,
            AsyncOperation op => op.isDone,
            Coroutine other => other.done,
            CustomYieldInstruction custom => !custom.keepWaiting,
            _ => true,
        };

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float at) => pendingDestroy.Add((obj, at));

        static void DestroyPending()
        {
            List<(Object, float)> due = pendingDestroy.Where(p => p.Item2 <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.Item2 <= Time.time);
            foreach (var (obj, _) in due) if (obj) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                GameObject.all.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                SetLive(b, false);
                if (awoken.Remove(b)) Send(b, "OnDestroy");
                started.Remove(b);
                if (b is MonoBehaviour mb) StopCoroutine(mb, null, null);
            }
            c.destroyed = true;
        }
    }
}
