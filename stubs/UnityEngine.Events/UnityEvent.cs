// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a_arg0);
    public delegate void UnityAction<T0, T1>(T0 a_arg0, T1 a_arg1);

    [Serializable]
    public abstract class UnityEventBase {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        [NonSerialized] private List<UnityAction> m_listeners = new List<UnityAction>();
        public void AddListener(UnityAction a_call) { m_listeners.Add(a_call); }
        /// <summary>
        /// Only these runtime listeners run; unlike Unity, there are no persistent listeners set in
        /// the Inspector to call.
        /// </summary>
        public void Invoke() { foreach (UnityAction call in m_listeners.ToArray()) { call(); } }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        [NonSerialized] private List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a_call) { m_listeners.Add(a_call); }
        public void Invoke(T0 a_arg0) { foreach (UnityAction<T0> call in m_listeners.ToArray()) { call(a_arg0); } }
    }
}
