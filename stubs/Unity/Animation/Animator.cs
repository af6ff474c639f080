// Stand-in for UnityEngine's Animator and animation data (engine not available here): plays host-supplied clips
// and fires their animation events on the GameObject's MonoBehaviours at their times.
//
// Host data API (the host builds it; one controller can be shared by many animators):
//   animator.runtimeAnimatorController = new RuntimeAnimatorController
//   {
//       parameters = { new AnimatorControllerParameter { name = "Primary Animation Speed", type = Float, defaultFloat = 1 } },
//       animationClips = { new AnimationClip { name = "Setup", trigger = "AttackLeft", length = 2f, isLooping = false,
//           next = "Idle", speedParameter = "Primary Animation Speed",
//           events = { new AnimationEvent { time = 1f, functionName = "Signal_TurnSetUp" } } } },
//   };
// - A clip's name is its state name. SetTrigger(t) starts the clip whose `trigger` is t (the trigger is also kept as a
//   parameter until ResetTrigger); Play(name or hash) starts the named clip (hash 0 = the current one).
// - Each frame (EngineLoop.onUpdate) an active and enabled animator advances its clip by
//   Time.deltaTime * speed * (float parameter `speedParameter`, if set). Events with start <= time < end of the
//   advanced span fire in time order; a handler that restarts or jumps the clip stops the rest of that span.
// - An event calls every method named functionName (public or not, inherited) on the MonoBehaviours of the animator's
//   GameObject, passing the AnimationEvent, or its float/int/string/object parameter by the method's parameter type,
//   or nothing.
// - At its end a looping clip wraps; a non-looping clip starts `next` if set, else stays at its end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public string trigger;
        public string next;
        public string speedParameter;
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimationClip> animationClips = new List<AnimationClip>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public int shortNameHash { get; internal set; }
        public bool IsName(string name) { return Animator.StringToHash(name) == shortNameHash; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        // Per-instance playback state, kept outside the object so that a copy (Instantiate) starts fresh.
        sealed class State
        {
            public Dictionary<string, object> values = new Dictionary<string, object>();
            public AnimationClip clip;
            public float time;
            public int version;
        }

        static readonly ConditionalWeakTable<Animator, State> states = new ConditionalWeakTable<Animator, State>();
        static readonly List<Animator> playing = new List<Animator>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<(Type, string), MethodInfo> receivers = new Dictionary<(Type, string), MethodInfo>();
        static bool hooked;

        State state => states.GetValue(this, _ => new State());

        public AnimatorControllerParameter[] parameters => runtimeAnimatorController != null ? runtimeAnimatorController.parameters.ToArray() : new AnimatorControllerParameter[0];

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                names[(int)h] = name;
                return (int)h;
            }
        }

        string NameOf(int id)
        {
            if (!names.ContainsKey(id) && runtimeAnimatorController != null)
            {
                foreach (var p in runtimeAnimatorController.parameters) StringToHash(p.name);
                foreach (var c in runtimeAnimatorController.animationClips) StringToHash(c.name);
            }
            return names.TryGetValue(id, out var n) ? n : "#" + id;
        }

        AnimatorControllerParameter Param(string name)
        {
            return runtimeAnimatorController?.parameters.FirstOrDefault(p => p.name == name);
        }

        T Get<T>(string name, T fallback)
        {
            return state.values.TryGetValue(name, out var v) && v is T t ? t : fallback;
        }

        public void SetFloat(string name, float value) { state.values[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        public float GetFloat(string name) { return Get(name, Param(name)?.defaultFloat ?? 0f); }
        public void SetBool(string name, bool value) { state.values[name] = value; }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
        public bool GetBool(string name) { return Get(name, Param(name)?.defaultBool ?? false); }
        public void SetInteger(string name, int value) { state.values[name] = value; }
        public int GetInteger(string name) { return Get(name, Param(name)?.defaultInt ?? 0); }
        public void ResetTrigger(string name) { state.values[name] = false; }
        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        public void SetTrigger(string name)
        {
            state.values[name] = true;
            var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.trigger == name);
            if (clip != null)
            {
                Begin(clip, 0f);
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var clip = stateNameHash == 0 ? state.clip : runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateNameHash);
            if (clip != null)
            {
                Begin(clip, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clip.length);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = state;
            if (s.clip == null)
            {
                return new AnimatorStateInfo();
            }
            return new AnimatorStateInfo
            {
                length = s.clip.length,
                normalizedTime = s.clip.length > 0 ? s.time / s.clip.length : 0f,
                shortNameHash = StringToHash(s.clip.name),
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return state.clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = state.clip, weight = 1f } };
        }

        public void Update(float deltaTime)
        {
            Advance(deltaTime);
        }

        void Begin(AnimationClip clip, float time)
        {
            var s = state;
            s.clip = clip;
            s.time = time;
            s.version++;
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
            if (!hooked)
            {
                hooked = true;
                EngineLoop.onUpdate += Tick;
            }
        }

        static void Tick()
        {
            foreach (var a in playing.ToArray())
            {
                if (a == null)
                {
                    playing.Remove(a);
                }
                else if (a.isActiveAndEnabled)
                {
                    a.Advance(Time.deltaTime);
                }
            }
        }

        void Advance(float dt)
        {
            var s = state;
            for (int guard = 0; s.clip != null && dt > 0 && guard < 100; guard++)
            {
                var clip = s.clip;
                float rate = speed * (string.IsNullOrEmpty(clip.speedParameter) ? 1f : GetFloat(clip.speedParameter));
                if (rate <= 0)
                {
                    return;
                }
                float from = s.time, to = from + dt * rate, stop = Math.Min(to, clip.length);
                int version = s.version;
                s.time = stop;
                if (!Fire(clip, from, stop, version) || to < clip.length)
                {
                    return;
                }
                dt = (to - clip.length) / rate;
                var next = string.IsNullOrEmpty(clip.next) ? null : runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == clip.next);
                if (clip.isLooping)
                {
                    s.time = 0f;
                }
                else if (next != null)
                {
                    Begin(next, 0f);
                }
                else
                {
                    return;
                }
            }
        }

        // Fires the clip's events in [from, to); false when a handler changed the playback or destroyed the animator.
        bool Fire(AnimationClip clip, float from, float to, int version)
        {
            foreach (var e in clip.events.Where(e => e.time >= from && e.time < to).OrderBy(e => e.time).ToList())
            {
                var copy = new AnimationEvent
                {
                    time = e.time,
                    functionName = e.functionName,
                    stringParameter = e.stringParameter,
                    floatParameter = e.floatParameter,
                    intParameter = e.intParameter,
                    objectReferenceParameter = e.objectReferenceParameter,
                    animatorStateInfo = GetCurrentAnimatorStateInfo(0),
                    animatorClipInfo = new AnimatorClipInfo { clip = clip, weight = 1f },
                };
                Dispatch(copy);
                if (this == null || state.version != version)
                {
                    return false;
                }
            }
            return true;
        }

        void Dispatch(AnimationEvent e)
        {
            bool received = false;
            foreach (var target in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = Receiver(target.GetType(), e.functionName);
                if (m == null)
                {
                    continue;
                }
                var ps = m.GetParameters();
                received = true;
                try
                {
                    m.Invoke(target, ps.Length == 0 ? null : new[] { Argument(ps[0].ParameterType, e) });
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException ?? ex);
                }
            }
            if (!received)
            {
                Debug.LogError($"AnimationEvent '{e.functionName}' on animator {name} has no receiver!");
            }
        }

        static object Argument(Type type, AnimationEvent e)
        {
            if (type == typeof(AnimationEvent)) return e;
            if (type == typeof(float)) return e.floatParameter;
            if (type == typeof(int)) return e.intParameter;
            if (type == typeof(string)) return e.stringParameter;
            return type.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
        }

        // The most derived method with that name and at most one parameter.
        static MethodInfo Receiver(Type type, string functionName)
        {
            if (!receivers.TryGetValue((type, functionName), out var found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(flags).FirstOrDefault(x => x.Name == functionName && x.GetParameters().Length <= 1 && !x.ContainsGenericParameters);
                }
                receivers[(type, functionName)] = found;
            }
            return found;
        }
    }
}
