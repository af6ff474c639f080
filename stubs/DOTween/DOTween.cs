// Stand-in for DOTween's DOTween class, update loop and easing (DG.Tweening; library not available here): tweens step from EngineLoop.onUpdate.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration));
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        // Kills every tween whose target or id is `targetOrId`; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.active.ToArray())
            {
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    // Steps the top-level tweens once per frame; nested ones are stepped by their Sequence.
    internal static class TweenManager
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.onUpdate += Update;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            active.Remove(t);
        }

        private static bool IsDestroyed(object o)
        {
            return o is UnityEngine.Object u && u == null;
        }

        private static void Update()
        {
            foreach (Tween t in active.ToArray())
            {
                if (!t.active || t.parent != null)
                {
                    continue;
                }
                if (IsDestroyed(t.target) || (t.link is not null && t.link == null))
                {
                    t.DoKill(false);
                    continue;
                }
                if (!t.playing || t.completed)
                {
                    continue;
                }
                try
                {
                    t.elapsed += t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                    t.Goto(t.elapsed);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed after an error in its update: " + e);
                    t.DoKill(false);
                    continue;
                }
                if (t.completed)
                {
                    t.playing = false;
                    if (t.autoKill)
                    {
                        t.DoKill(false);
                    }
                }
            }
        }
    }

    // The standard easing curves on normalized time: each "In" curve, mirrored for Out and InOut.
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear)
            {
                return t;
            }
            if (ease == Ease.Unset)
            {
                ease = DOTween.defaultEaseType;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            if (t <= 0f)
            {
                return 0f;
            }
            int family = ((int)ease - (int)Ease.InSine) / 3;
            int kind = ((int)ease - (int)Ease.InSine) % 3;
            switch (kind)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                // InOut curves reuse the In curve unchanged, so InOutBack overshoots with 1.70158
                // and InOutElastic uses period 0.3 in each half; DOTween's own InOut versions
                // scale these to 1.70158 × 1.525 and 0.3 × 1.5.
                default: return t < 0.5f ? In(family, 2f * t) * 0.5f : 1f - In(family, 2f - 2f * t) * 0.5f;
            }
        }

        private static float In(int family, float t)
        {
            const float back = 1.70158f;
            const float period = 0.3f;
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(1 - t * t);
                case 7:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - period / 4) * 2 * Math.PI / period));
                case 8: return t * t * ((back + 1) * t - back);
                default: return 1f - OutBounce(1f - t);
            }
        }

        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
