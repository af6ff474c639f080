// Stand-in for UnityEngine.Events (engine not available here): UnityEvent and UnityAction as plain listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    /// <summary>
    /// Holds only listeners added in code; this stub has no persistent (Inspector-set) listeners,
    /// which Unity's UnityEvent also calls on Invoke.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners = new List<UnityAction>(listeners) { call }; }
        public void RemoveListener(UnityAction call) { listeners = new List<UnityAction>(listeners); listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners = new List<UnityAction>(); }

        public void Invoke()
        {
            foreach (var call in listeners)
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners = new List<UnityAction<T0>>(listeners) { call }; }
        public void RemoveListener(UnityAction<T0> call) { listeners = new List<UnityAction<T0>>(listeners); listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners = new List<UnityAction<T0>>(); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners)
            {
                call(arg0);
            }
        }
    }
}
