// Stands in for Unity's UnityEngine.Events module (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) { listeners.Add(call); }
        public void RemoveListener(TAction call) { int i = listeners.LastIndexOf(call); if (i >= 0) listeners.RemoveAt(i); }
        /// <summary>
        /// Clears every listener, since this stub has no persistent (Inspector-set) ones; Unity's
        /// RemoveAllListeners removes only the listeners added from code.
        /// </summary>
        public override void RemoveAllListeners() { listeners.Clear(); }
        // Copies first so listeners may change the list while it runs, as in Unity.
        protected void Each(Action<TAction> run)
        {
            foreach (var l in listeners.ToArray()) run(l);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { Each(l => l()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { Each(l => l(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { Each(l => l(arg0, arg1)); }
    }
}
