// Stand-in for DOTween's tween types (DG.Tweening; library not available here): Tween, Tweener, TweenerCore, Sequence, stepped on game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        // Tolerance for float accumulation of frame times, so that N frames of dt reach N*dt.
        private const float TimeEpsilon = 1e-4f;

        public object id;
        public object target;
        internal GameObject link;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool autoKill = true;
        internal bool ignoreTimeScale;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal float elapsed;
        internal Sequence parent;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        private Action waiters;

        // Delay plus all loops; infinite loops count as one inside a sequence.
        internal float fullDuration
        {
            get { return delay + duration * Math.Max(1, loops); }
        }

        // Captures start values on first start (tweeners only).
        internal virtual void Startup()
        {
        }

        // Applies the state at eased progress `t` of loop `loopIndex`.
        internal abstract void Apply(float t, int loopIndex);

        // Moves to `pos` seconds since play (delay included) and raises the callbacks.
        internal void Goto(float pos)
        {
            if (pos < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float t = pos - delay;
            int loopIndex = duration > 0f ? (int)(t / duration) : 0;
            float inLoop = t - loopIndex * duration;
            bool done = loops >= 0 && (duration <= 0f || t >= duration * loops - TimeEpsilon);
            if (done)
            {
                loopIndex = Math.Max(0, loops - 1);
                inLoop = duration;
            }
            float normalized = duration > 0f ? Mathf.Clamp01(inLoop / duration) : 1f;
            bool backwards = loopType == LoopType.Yoyo && (loopIndex & 1) == 1;
            if (backwards)
            {
                normalized = 1f - normalized;
            }
            float eased = easeCurve != null ? easeCurve.Evaluate(normalized) : Easing.Evaluate(ease, normalized);
            if (loopType == LoopType.Incremental)
            {
                eased += loopIndex;
            }
            Apply(eased, loopIndex);
            onUpdate?.Invoke();
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
                ReleaseWaiters();
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete && !completed)
            {
                DoComplete();
            }
            active = false;
            playing = false;
            TweenManager.Remove(this);
            KillChildren();
            onKill?.Invoke();
            ReleaseWaiters();
        }

        internal virtual void KillChildren()
        {
        }

        // Infinite loops have no end to go to.
        internal void DoComplete()
        {
            if (loops >= 0 && !completed)
            {
                elapsed = fullDuration;
                Goto(elapsed);
            }
        }

        internal void AddWaiter(Action continuation)
        {
            if (!active || completed)
            {
                continuation();
            }
            else
            {
                waiters += continuation;
            }
        }

        private void ReleaseWaiters()
        {
            Action w = waiters;
            waiters = null;
            if (w == null)
            {
                return;
            }
            foreach (Action a in w.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public TweenAwaiter GetAwaiter()
        {
            return new TweenAwaiter(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    public readonly struct TweenAwaiter : INotifyCompletion
    {
        private readonly Tween tween;

        public TweenAwaiter(Tween tween)
        {
            this.tween = tween;
        }

        public bool IsCompleted
        {
            get { return tween == null || !tween.active || tween.completed; }
        }

        public void OnCompleted(Action continuation)
        {
            tween.AddWaiter(continuation);
        }

        public void GetResult()
        {
        }
    }

    // What WaitForCompletion returns: a yield instruction for coroutines that can also be awaited.
    public sealed class TweenYieldInstruction : IEnumerator
    {
        private readonly Tween tween;

        public TweenYieldInstruction(Tween tween)
        {
            this.tween = tween;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !GetAwaiter().IsCompleted;
        }

        public void Reset()
        {
        }

        public TweenAwaiter GetAwaiter()
        {
            return new TweenAwaiter(tween);
        }
    }

    public sealed class Sequence : Tween
    {
        private struct Entry
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastAppendPosition;
        private float lastTime = -1f;
        private int lastLoop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        private Sequence Add(float position, Tween t, TweenCallback callback)
        {
            // This stub accepts any tween at any time, even one already nested in another
            // sequence, a killed one, or one added after this sequence has started; DOTween
            // rejects such additions with a logged error and leaves the sequence unchanged.
            if (t != null)
            {
                TweenManager.Remove(t);
                t.parent = this;
                duration = Math.Max(duration, position + t.fullDuration);
            }
            else
            {
                duration = Math.Max(duration, position);
            }
            entries.Add(new Entry { position = position, tween = t, callback = callback });
            return this;
        }

        public Sequence Append(Tween t)
        {
            lastAppendPosition = duration;
            return Add(duration, t, null);
        }

        public Sequence Join(Tween t)
        {
            return Add(lastAppendPosition, t, null);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return Add(atPosition, t, null);
        }

        public Sequence Prepend(Tween t)
        {
            float shift = t.fullDuration;
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                e.position += shift;
                entries[i] = e;
            }
            duration += shift;
            lastAppendPosition = 0f;
            return Add(0f, t, null);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Add(duration, null, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            return Add(atPosition, null, callback);
        }

        internal override void Apply(float t, int loopIndex)
        {
            float time = t * duration;
            if (loopIndex != lastLoop)
            {
                lastLoop = loopIndex;
                lastTime = -1f;
                foreach (Entry e in entries)
                {
                    if (e.tween != null)
                    {
                        e.tween.completed = false;
                    }
                }
            }
            foreach (Entry e in entries.ToArray())
            {
                if (e.tween == null)
                {
                    if (e.position > lastTime && e.position <= time)
                    {
                        e.callback?.Invoke();
                    }
                }
                else if (e.tween.active && (time >= e.position || e.tween.started) && !(e.tween.completed && time - e.position >= e.tween.fullDuration))
                {
                    e.tween.Goto(Mathf.Clamp(time - e.position, 0f, e.tween.fullDuration));
                }
            }
            lastTime = time;
        }

        internal override void KillChildren()
        {
            foreach (Entry e in entries)
            {
                e.tween?.DoKill(false);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private static readonly Func<T2, T2, float, T2> lerp = (Func<T2, T2, float, T2>)Interp.Lerp(typeof(T2));

        public T2 startValue;
        public T2 endValue;
        /// <summary>
        /// Never read: the option structs are empty in this stub, so settings DOTween keeps in
        /// them, such as snapping, have no effect.
        /// </summary>
        public TPlugOptions plugOptions;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        private bool valuesSet;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            ease = DOTween.defaultEaseType;
        }

        internal override void Startup()
        {
            if (valuesSet)
            {
                return;
            }
            valuesSet = true;
            startValue = (T2)(object)getter();
            if (isRelative)
            {
                endValue = (T2)Interp.Add(startValue, endValue);
            }
        }

        internal override void SetFrom()
        {
            T2 current = (T2)(object)getter();
            T2 from = isRelative ? (T2)Interp.Add(current, endValue) : endValue;
            startValue = from;
            endValue = current;
            valuesSet = true;
            setter((T1)(object)from);
        }

        internal override void Apply(float t, int loopIndex)
        {
            setter((T1)(object)lerp(startValue, endValue, t));
        }
    }

    internal static class Interp
    {
        internal static Delegate Lerp(Type t)
        {
            if (t == typeof(float))
            {
                return new Func<float, float, float, float>((a, b, k) => a + (b - a) * k);
            }
            if (t == typeof(Vector2))
            {
                return new Func<Vector2, Vector2, float, Vector2>((a, b, k) => new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k));
            }
            if (t == typeof(Vector3))
            {
                return new Func<Vector3, Vector3, float, Vector3>((a, b, k) => new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k));
            }
            if (t == typeof(Color))
            {
                return new Func<Color, Color, float, Color>((a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k));
            }
            // Only float, Vector2, Vector3 and Color tweens exist here; because lerp is a static
            // field, any other T2 fails when its TweenerCore type is first used, while DOTween has
            // plugins for more types such as Quaternion and Rect.
            throw new NotSupportedException("No tween interpolation for " + t);
        }

        internal static object Add(object a, object b)
        {
            switch (a)
            {
                case float f: return f + (float)b;
                case Vector2 v: return new Vector2(v.x + ((Vector2)b).x, v.y + ((Vector2)b).y);
                case Vector3 v: return new Vector3(v.x + ((Vector3)b).x, v.y + ((Vector3)b).y, v.z + ((Vector3)b).z);
                case Color c: return new Color(c.r + ((Color)b).r, c.g + ((Color)b).g, c.b + ((Color)b).b, c.a + ((Color)b).a);
            }
            throw new NotSupportedException("No relative tween for " + a);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }
}
