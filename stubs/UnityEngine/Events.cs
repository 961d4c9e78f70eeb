// Stand-in for the Unity engine, not Unity's code: events that scenes wire to scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy whose listeners' targets are mapped, for Instantiate.</summary>
        internal UnityEventBase CloneWith(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
                copy.listeners.Add(d.Target is Object ? Delegate.CreateDelegate(d.GetType(), map(d.Target), d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added: this stub has no RemoveListener or RemoveAllListeners,
        /// unlike Unity's UnityEvent, which has both.
        /// </summary>
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var d in listeners.ToArray())
                ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in listeners.ToArray())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
