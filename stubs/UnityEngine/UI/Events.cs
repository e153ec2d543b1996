// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent lists of listeners,
// invoked in the order they were added. As in Unity, the generic UnityEvent is abstract: a field needs a class of its own.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _Listeners = new List<Delegate>();

        protected void Add(Delegate aListener) { _Listeners.Add(aListener); }

        protected void Remove(Delegate aListener) { _Listeners.Remove(aListener); }

        public void RemoveAllListeners() { _Listeners.Clear(); }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Listeners { get { return _Listeners.ToArray(); } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction aCall) { Add(aCall); }
        public void RemoveListener(UnityAction aCall) { Remove(aCall); }

        public void Invoke()
        {
            foreach (var listener in Listeners) ((UnityAction)listener)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> aCall) { Add(aCall); }
        public void RemoveListener(UnityAction<T0, T1> aCall) { Remove(aCall); }

        public void Invoke(T0 aArg0, T1 aArg1)
        {
            foreach (var listener in Listeners) ((UnityAction<T0, T1>)listener)(aArg0, aArg1);
        }
    }
}
