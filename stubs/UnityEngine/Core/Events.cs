// Stand-in for UnityEngine.Events (plain C#, no Unity): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_listeners = new List<Delegate>();
        public void RemoveAllListeners() { m_listeners.Clear(); }
        /// <summary>
        /// Always 0 in this stub, which keeps no Inspector-set listeners, unlike Unity, which
        /// counts the persistent listeners set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
        protected void InvokeAll(params object[] args)
        {
            foreach (var d in m_listeners.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void Invoke() { foreach (var d in m_listeners.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (var d in m_listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in m_listeners.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
