// Stand-in for UnityEngine's MonoBehaviour, ScriptableObject and coroutines (engine not available here): message methods found by
// reflection (private and inherited too), Start queued before the first Update, coroutines stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool isEnabledState;
        internal bool started;
        internal bool startQueued;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal Messages messages => Messages.For(GetType());

        // Awake once (even when disabled), then OnEnable if enabled; queues Start.
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send(messages.Awake);
            }
            if (m_Enabled && !isEnabledState && !destroyed && gameObject.activeInHierarchy)
            {
                isEnabledState = true;
                if (!startQueued)
                {
                    startQueued = true;
                    EngineLoop.pendingStarts.Add(this);
                }
                Send(messages.OnEnable);
            }
        }

        internal void Disable()
        {
            if (isEnabledState)
            {
                isEnabledState = false;
                Send(messages.OnDisable);
            }
        }

        internal void SendDestroyMessage()
        {
            if (awoken)
            {
                awoken = false;
                Send(messages.OnDestroy);
            }
        }

        internal void RunStart()
        {
            started = true;
            MethodInfo m = messages.Start;
            if (m == null)
            {
                return;
            }
            if (m.ReturnType == typeof(IEnumerator))
            {
                var routine = (IEnumerator)Invoke(m);
                if (routine != null)
                {
                    StartCoroutine(routine);
                }
                return;
            }
            Send(m);
        }

        internal void Send(MethodInfo m)
        {
            if (m != null)
            {
                Invoke(m);
            }
        }

        private object Invoke(MethodInfo m)
        {
            try
            {
                return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, this);
                return null;
            }
        }

        // ---- Coroutines ----

        // Runs the routine at once up to its first yield. Fails (null) on an inactive object, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Finish();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.routine == routine)
                {
                    c.Finish();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Finish();
            }
        }
    }

    // Message methods of a behaviour type: the most derived parameterless declaration of each name, any visibility.
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnValidate;

        public static Messages For(Type t)
        {
            if (!cache.TryGetValue(t, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(t, "Awake"),
                    OnEnable = Find(t, "OnEnable"),
                    Start = Find(t, "Start"),
                    Update = Find(t, "Update"),
                    LateUpdate = Find(t, "LateUpdate"),
                    OnDisable = Find(t, "OnDisable"),
                    OnDestroy = Find(t, "OnDestroy"),
                    OnValidate = Find(t, "OnValidate"),
                };
                cache[t] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                MethodInfo m = k.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
                {
                    return m;
                }
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)FieldCopier.NewInstance(type);
            FieldCopier.InitSerializedDefaults(so);
            return so;
        }
    }

    public class YieldInstruction
    {
    }

    // Resumes once the given seconds of scaled game time have passed.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes at the end of the current frame.
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine; awaitable (completes when the routine ends or is stopped).
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object wait;
        private float resumeTime;
        private int stepFrame;
        private List<Action> continuations;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done)
            {
                return false;
            }
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is Coroutine other)
            {
                return other.done;
            }
            if (stepFrame >= Time.frameCount)
            {
                return false;
            }
            return wait is not WaitForSeconds || Time.time >= resumeTime;
        }

        // Advances the routine to its next yield (nested IEnumerators run in place).
        internal void Step()
        {
            stepFrame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Finish();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = current;
                if (current is WaitForSeconds ws)
                {
                    resumeTime = Time.time + ws.seconds;
                }
                return;
            }
        }

        internal void Finish()
        {
            if (done)
            {
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
            List<Action> list = continuations;
            continuations = null;
            if (list != null)
            {
                foreach (Action a in list)
                {
                    a();
                }
            }
        }

        /// <summary>
        /// Unity's Coroutine has no GetAwaiter, so awaiting a Coroutine works only against this
        /// stub; here the continuation runs synchronously inside Finish when the routine ends or is
        /// stopped, or at once if it is already done.
        /// </summary>
        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly Coroutine c;

            internal Awaiter(Coroutine c)
            {
                this.c = c;
            }

            public bool IsCompleted => c.done;

            public void OnCompleted(Action continuation)
            {
                if (c.done)
                {
                    continuation();
                    return;
                }
                (c.continuations ??= new List<Action>()).Add(continuation);
            }

            public void GetResult()
            {
            }
        }
    }
}
