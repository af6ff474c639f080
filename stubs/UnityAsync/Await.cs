// Stand-in for the UnityAsync library (not available here): frame, game-time and condition awaits resumed from UnityEngine.EngineLoop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;

namespace UnityAsync
{
    public enum FrameScheduler
    {
        Update,
        LateUpdate,
        FixedUpdate
    }

    public static class Await
    {
        public static AwaitInstruction NextUpdate()
        {
            return AwaitInstruction.Frames(1, FrameScheduler.Update);
        }

        public static AwaitInstruction NextLateUpdate()
        {
            return AwaitInstruction.Frames(1, FrameScheduler.LateUpdate);
        }

        // Scaled game time (Time.time).
        public static AwaitInstruction Seconds(float duration)
        {
            return new AwaitInstruction(AwaitInstruction.Kind.Seconds, 0, Time.time + duration, null, FrameScheduler.Update);
        }

        public static AwaitInstruction Until(Func<bool> condition)
        {
            return new AwaitInstruction(AwaitInstruction.Kind.Until, 0, 0f, condition, FrameScheduler.Update);
        }
    }

    public readonly struct WaitForFrames
    {
        private readonly int count;

        public WaitForFrames(int count)
        {
            this.count = count;
        }

        public AwaitInstruction ConfigureAwait(UnityEngine.Object owner, FrameScheduler scheduler)
        {
            return new AwaitInstruction(AwaitInstruction.Kind.Frames, Time.frameCount + count, 0f, null, scheduler, owner);
        }

        public AwaitInstruction.Awaiter GetAwaiter()
        {
            return AwaitInstruction.Frames(count, FrameScheduler.Update).GetAwaiter();
        }
    }

    // Awaits a DOTween tween's completion (or kill).
    public readonly struct WaitForTween
    {
        private readonly Tween tween;

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }

        public TweenAwaiter GetAwaiter()
        {
            return new TweenAwaiter(tween);
        }
    }

    public static class TweenAwaitExtensions
    {
        public static UnityAsync.WaitForTween WaitForTween(this Tween tween)
        {
            return new UnityAsync.WaitForTween(tween);
        }
    }

    public readonly struct AwaitInstruction
    {
        internal enum Kind
        {
            Frames,
            Seconds,
            Until
        }

        // Tolerance for float accumulation of Time.time, so that N frames of dt reach N*dt.
        private const float TimeEpsilon = 1e-4f;

        private readonly Kind kind;
        private readonly int frame;
        private readonly float endTime;
        private readonly Func<bool> condition;
        private readonly FrameScheduler scheduler;
        private readonly UnityEngine.Object owner;
        private readonly bool hasOwner;

        internal AwaitInstruction(Kind kind, int frame, float endTime, Func<bool> condition, FrameScheduler scheduler, UnityEngine.Object owner = null)
        {
            this.kind = kind;
            this.frame = frame;
            this.endTime = endTime;
            this.condition = condition;
            this.scheduler = scheduler;
            this.owner = owner;
            hasOwner = owner is not null;
        }

        internal static AwaitInstruction Frames(int count, FrameScheduler scheduler)
        {
            return new AwaitInstruction(Kind.Frames, Time.frameCount + count, 0f, null, scheduler);
        }

        // Resumes on the given scheduler; the continuation is dropped if `owner` is destroyed first.
        public AwaitInstruction ConfigureAwait(UnityEngine.Object owner, FrameScheduler scheduler)
        {
            return new AwaitInstruction(kind, frame, endTime, condition, scheduler, owner);
        }

        internal bool IsReady()
        {
            switch (kind)
            {
                case Kind.Frames: return Time.frameCount >= frame;
                case Kind.Seconds: return Time.time >= endTime - TimeEpsilon;
                default: return condition();
            }
        }

        internal bool IsOwnerGone
        {
            get { return hasOwner && owner == null; }
        }

        internal FrameScheduler Scheduler
        {
            get { return scheduler; }
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this);
        }

        public struct Awaiter : INotifyCompletion
        {
            private readonly AwaitInstruction instruction;
            private Scheduling.Pending pending;

            internal Awaiter(AwaitInstruction instruction)
            {
                this.instruction = instruction;
                pending = null;
            }

            public bool IsCompleted
            {
                get { return instruction.IsReady(); }
            }

            public void OnCompleted(Action continuation)
            {
                pending = Scheduling.Add(instruction, continuation);
            }

            public void GetResult()
            {
                if (pending?.error != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pending.error).Throw();
                }
            }
        }
    }

    // Pending continuations per frame phase, checked from the EngineLoop events.
    internal static class Scheduling
    {
        internal sealed class Pending
        {
            internal AwaitInstruction instruction;
            internal Action continuation;
            internal Exception error;
        }

        private static readonly List<Pending>[] lists = { new List<Pending>(), new List<Pending>(), new List<Pending>() };
        private static readonly List<Pending>[] scratch = { new List<Pending>(), new List<Pending>(), new List<Pending>() };

        static Scheduling()
        {
            EngineLoop.onUpdate += () => Run((int)FrameScheduler.Update);
            EngineLoop.onLateUpdate += () => Run((int)FrameScheduler.LateUpdate);
            EngineLoop.onFixedUpdate += () => Run((int)FrameScheduler.FixedUpdate);
        }

        internal static Pending Add(AwaitInstruction instruction, Action continuation)
        {
            Pending p = new Pending { instruction = instruction, continuation = continuation };
            lists[(int)instruction.Scheduler].Add(p);
            return p;
        }

        // Drops every pending continuation (EngineLoop.ResetWorld).
        internal static void Clear()
        {
            foreach (List<Pending> list in lists)
            {
                list.Clear();
            }
        }

        // Only the continuations pending when the phase starts are checked; ones added meanwhile wait for the next pass.
        private static void Run(int phase)
        {
            List<Pending> list = lists[phase];
            List<Pending> snapshot = scratch[phase];
            if (list.Count == 0)
            {
                return;
            }
            snapshot.AddRange(list);
            list.Clear();
            int kept = 0;
            for (int i = 0; i < snapshot.Count; i++)
            {
                Pending p = snapshot[i];
                if (p.instruction.IsOwnerGone)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = p.instruction.IsReady();
                }
                catch (Exception e)
                {
                    p.error = e;
                    ready = true;
                }
                if (!ready)
                {
                    list.Insert(kept++, p);
                    continue;
                }
                try
                {
                    p.continuation();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            snapshot.Clear();
        }
    }
}
