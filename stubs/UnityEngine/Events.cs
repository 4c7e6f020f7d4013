// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction): runtime listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the events; Instantiate gives a copy a fresh event (runtime listeners are not copied).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate listener) => listeners.Add(listener);

        /// <summary>
        /// Removes only the first matching listener here; Unity removes every runtime listener with
        /// the same target and method.
        /// </summary>
        protected void Remove(Delegate listener)
        {
            int i = listeners.FindIndex(d => d.Equals(listener));
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in listeners.ToArray())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in listeners.ToArray())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
