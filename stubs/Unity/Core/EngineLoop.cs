// Stand-in for UnityEngine's player loop (engine not available here): EngineLoop.RunFrame runs one simulated frame with game
// time only (no sleeping), plus Time, Application and Screen, and a single-threaded SynchronizationContext for async code.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    // Frame order of RunFrame(dt):
    //   Time advances (frameCount++, deltaTime = dt * timeScale); pending Start(); Update(); coroutines; onUpdate;
    //   pump the SynchronizationContext; LateUpdate(); onLateUpdate; onFixedUpdate; pump again;
    //   WaitForEndOfFrame coroutines; end-of-frame Destroy.
    public static class EngineLoop
    {
        public static event Action onUpdate;
        public static event Action onLateUpdate;
        public static event Action onFixedUpdate;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly EngineSyncContext context = new EngineSyncContext();

        // Installs the engine's SynchronizationContext on the calling (host) thread. Call it before running any game code,
        // so that async continuations come back to this thread; RunFrame does it too.
        public static void Install()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        public static void RunFrame(float deltaTime)
        {
            Install();
            Time.Advance(deltaTime);
            RunStarts();
            RunMessage(false);
            RunCoroutines(false);
            Raise(onUpdate);
            context.Pump();
            RunMessage(true);
            Raise(onLateUpdate);
            Raise(onFixedUpdate);
            context.Pump();
            RunCoroutines(true);
            FlushDestroy();
        }

        // Runs the queued async continuations now (the host may call this between frames).
        public static void Pump()
        {
            Install();
            context.Pump();
        }

        // Destroys every GameObject at once (OnDisable/OnDestroy run), drops queued work and resets Time.
        public static void ResetWorld()
        {
            foreach (GameObject go in GameObject.registry.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    Object.DestroyNow(go);
                }
            }
            GameObject.registry.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            context.Clear();
            UnityAsync.Scheduling.Clear();
            DG.Tweening.TweenManager.active.Clear();
            Time.Reset();
        }

        // Editor step the host may run on objects it builds: calls OnValidate on every behaviour below root.
        public static void RunOnValidate(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                mb.Send(mb.messages.OnValidate);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
            else if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 100 && pendingStarts.Count > 0; guard++)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started)
                    {
                        continue;
                    }
                    if (mb.isEnabledState)
                    {
                        mb.RunStart();
                    }
                    else
                    {
                        mb.startQueued = false;
                    }
                }
            }
        }

        private static void RunMessage(bool late)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isEnabledState && !mb.destroyed)
                {
                    mb.Send(late ? mb.messages.LateUpdate : mb.messages.Update);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Raise(Action a)
        {
            if (a == null)
            {
                return;
            }
            foreach (Action h in a.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void FlushDestroy()
        {
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.time >= timedDestroy[i].Value)
                {
                    if (!pendingDestroy.Contains(timedDestroy[i].Key))
                    {
                        pendingDestroy.Add(timedDestroy[i].Key);
                    }
                    timedDestroy.RemoveAt(i);
                }
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    try
                    {
                        Object.DestroyNow(o);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            GameObject.CompactRegistry();
        }
    }

    // Continuations posted here run on the host thread when the loop pumps; each pump runs what was queued before it started.
    // Exceptions (e.g. from async void methods) are logged with Debug.LogException.
    internal sealed class EngineSyncContext : SynchronizationContext
    {
        private readonly object gate = new object();
        private Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        internal void Pump()
        {
            Queue<KeyValuePair<SendOrPostCallback, object>> batch;
            lock (gate)
            {
                batch = queue;
                queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            }
            while (batch.Count > 0)
            {
                var item = batch.Dequeue();
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            lock (gate)
            {
                queue.Clear();
            }
        }
    }

    // Kept in double precision, exposed as float as in Unity.
    public static class Time
    {
        private static double m_Time, m_UnscaledTime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)m_Time;
        public static float unscaledTime => (float)m_UnscaledTime;
        public static float realtimeSinceStartup => (float)m_UnscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            m_Time += deltaTime;
            m_UnscaledTime += dt;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = 0f;
            m_Time = m_UnscaledTime = 0.0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        // Every Debug line (also when echoing to the console is off).
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    // Settable by the host.
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
