// Stand-in for UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T0> (runtime listeners, called in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listener list shared by the event types; a listener that throws is logged and the rest still run.
    /// The listeners are runtime ones, so a copy made by Instantiate starts without them, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners;

        private List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        protected void Add(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void Remove(Delegate call) { Listeners.RemoveAll(d => d.Equals(call)); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        protected void InvokeEach(Action<Delegate> call)
        {
            foreach (Delegate d in Listeners.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokeEach(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokeEach(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
