// Stand-in for the Unity player loop: a fixed simulated step of 1/60 s (scaled by Time.timeScale),
// never waiting on the wall clock. Each frame: posted main-thread work, FixedUpdate and physics,
// Start, Update, coroutines, Invoke timers, tweens and loads, LateUpdate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        internal sealed class Timer
        {
            public float fDue;
            public float fRepeat;
            public bool bRealtime;
            public bool bCancelled;
            public Action action;
            public string strName;
            public MonoBehaviour owner;
        }

        static readonly List<MonoBehaviour> listBehaviours = new List<MonoBehaviour>();
        static readonly List<Timer> listTimers = new List<Timer>();
        static readonly ConcurrentQueue<Action> queueMain = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> dicMessages = new Dictionary<(Type, string), MethodInfo>();

        // Package stand-ins (tweens, loads, physics) step here after the timers.
        internal static event Action OnPackagesUpdate;
        internal static event Action OnReset;

        public static bool IsQuit { get; internal set; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            while (queueMain.TryDequeue(out Action a)) a();

            List<MonoBehaviour> snapshot = listBehaviours.ToList();
            foreach (MonoBehaviour mb in snapshot)
                if (Live(mb) && !mb.bStarted) { mb.bStarted = true; mb.SendMessageIfAny("Start"); }
            // FixedUpdate and one physics step of Time.fixedDeltaTime run exactly once per frame,
            // even at a timeScale of 0, whereas Unity runs them as many times as scaled time
            // allows, and not at all while time is paused.
            foreach (MonoBehaviour mb in snapshot)
                if (Live(mb) && mb.bStarted) mb.SendMessageIfAny("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);

            foreach (MonoBehaviour mb in snapshot)
                if (Live(mb) && mb.bStarted) mb.SendMessageIfAny("Update");

            foreach (MonoBehaviour mb in listBehaviours.ToList())
                foreach (Coroutine co in mb.listCoroutines.ToList())
                    if (!mb.bDestroyed && co.Ready()) co.Step();

            foreach (Timer t in TakeDueTimers()) t.action();

            OnPackagesUpdate?.Invoke();

            foreach (MonoBehaviour mb in listBehaviours.ToList())
                if (Live(mb) && mb.bStarted) mb.SendMessageIfAny("LateUpdate");
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !IsQuit; i++) Step();
        }

        /// <summary>Runs frames until the given unscaled game seconds have passed or the game quits.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime * 0.5f;
            while (Time.unscaledTime < end && !IsQuit) Step();
        }

        /// <summary>Runs frames until the condition holds; false if the seconds ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end || IsQuit) return false;
                Step();
            }
            return true;
        }

        /// <summary>Work handed over from another thread runs at the start of the next frame.</summary>
        public static void Post(Action action) { queueMain.Enqueue(action); }

        /// <summary>Empties the scene and the engine's clocks, as a new start of the player.</summary>
        public static void Reset()
        {
            GameObject.ClearScene();
            listBehaviours.Clear();
            lock (listTimers) listTimers.Clear();
            while (queueMain.TryDequeue(out _)) { }
            Time.ResetClock();
            Input.ResetAll();
            IsQuit = false;
            OnReset?.Invoke();
        }

        static bool Live(MonoBehaviour mb) { return !mb.bDestroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Register(MonoBehaviour mb) { if (!listBehaviours.Contains(mb)) listBehaviours.Add(mb); }
        internal static void Unregister(MonoBehaviour mb) { listBehaviours.Remove(mb); }

        internal static Timer AddTimer(float delay, bool brealtime, Action action, float repeat = -1f)
        {
            var t = new Timer { fDue = (brealtime ? Time.unscaledTime : Time.time) + delay, fRepeat = repeat, bRealtime = brealtime, action = action };
            lock (listTimers) listTimers.Add(t);
            return t;
        }

        static List<Timer> TakeDueTimers()
        {
            var due = new List<Timer>();
            lock (listTimers)
            {
                foreach (Timer t in listTimers.ToList())
                {
                    if (t.bCancelled) { listTimers.Remove(t); continue; }
                    if ((t.bRealtime ? Time.unscaledTime : Time.time) + 1e-5f < t.fDue) continue;
                    if (t.owner != null && !Live(t.owner) && t.owner.bDestroyed) { listTimers.Remove(t); continue; }
                    due.Add(t);
                    if (t.fRepeat > 0f) t.fDue += t.fRepeat;
                    else listTimers.Remove(t);
                }
            }
            return due.Where(t => !t.bCancelled).ToList();
        }

        // Message methods are found by name, private ones and those of base classes included.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (dicMessages)
            {
                if (dicMessages.TryGetValue((type, name), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                dicMessages[(type, name)] = found;
                return found;
            }
        }

        /// <summary>What the device sends when the app goes to or comes back from the background.</summary>
        public static void SendApplicationPause(bool pause)
        {
            foreach (MonoBehaviour mb in listBehaviours.ToList())
                if (!mb.bDestroyed) mb.SendMessageIfAny("OnApplicationPause", pause);
        }
    }

    public class YieldInstruction { }
    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float fSeconds; public WaitForSeconds(float seconds) { fSeconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float fSeconds; public WaitForSecondsRealtime(float time) { fSeconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitUntil : YieldInstruction { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }
    public sealed class WaitWhile : YieldInstruction { internal Func<bool> predicate; public WaitWhile(Func<bool> predicate) { this.predicate = predicate; } }
    public class AsyncOperation : YieldInstruction { public virtual bool isDone { get; internal set; } }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float fWaitEnd;
        int iFrameYielded;
        internal bool bDone;

        internal Coroutine(MonoBehaviour mb, IEnumerator routine)
        {
            owner = mb;
            stack.Push(routine);
        }

        internal void Stop()
        {
            bDone = true;
            owner.listCoroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (bDone) return false;
            switch (wait)
            {
                case null: return Time.frameCount > iFrameYielded;
                case WaitForSeconds _: return Time.time + 1e-5f >= fWaitEnd;
                case WaitForSecondsRealtime _: return Time.unscaledTime + 1e-5f >= fWaitEnd;
                case WaitUntil wu: return wu.predicate();
                case WaitWhile ww: return !ww.predicate();
                case Coroutine co: return co.bDone;
                case AsyncOperation op: return op.isDone;
                // WaitForEndOfFrame, WaitForFixedUpdate and any other yielded object resume only
                // on the next frame after Update, not at the end of the frame or after FixedUpdate
                // as in Unity.
                default: return Time.frameCount > iFrameYielded;
            }
        }

        internal void Step()
        {
            while (!bDone)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (y is CustomYieldInstruction cy) { stack.Push(cy); wait = null; iFrameYielded = Time.frameCount; return; }
                wait = y;
                iFrameYielded = Time.frameCount;
                if (y is WaitForSeconds ws) fWaitEnd = Time.time + ws.fSeconds;
                if (y is WaitForSecondsRealtime wr) fWaitEnd = Time.unscaledTime + wr.fSeconds;
                if (Ready()) continue;
                return;
            }
        }
    }

    public static class Time
    {
        static float fTimeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This defaults to the frame time of 1/60 s, unlike Unity's 0.02 s; changing it alters
        /// only the physics step size, never how often FixedUpdate runs.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return fTimeScale; } set { fTimeScale = Mathf.Max(0f, value); } }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = EngineLoop.FrameTime;
            deltaTime = EngineLoop.FrameTime * fTimeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }
        internal static void ResetClock()
        {
            fTimeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
