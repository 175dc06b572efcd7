// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners (AddListener) belong to one event instance; like Unity, Instantiate does not copy them.
    [Serializable]
    public abstract partial class UnityEventBase
    {
        [NonSerialized] List<Delegate> listeners;
        protected List<Delegate> Listeners => listeners ??= new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        /// <summary>
        /// This stub removes only the last registration of the delegate, unlike Unity, where
        /// RemoveListener removes every registration of the same delegate.
        /// </summary>
        protected void Remove(Delegate d) { var i = Listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        protected Delegate[] Snapshot() => listeners == null ? Array.Empty<Delegate>() : listeners.ToArray();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
}
