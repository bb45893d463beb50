// Stand-in of UnityEngine.Events: UnityAction and UnityEvent (Unity engine stand-in).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only runtime listeners live here; Unity's UnityEvent also calls persistent listeners set
        /// in the Inspector, which this stub never has.
        /// </summary>
        private readonly List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        protected Delegate[] PrepareInvoke()
        {
            return calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
