// Part of the Unity engine stand-in: UnityEvent and UnityAction (runtime listeners, and the persistent calls a prefab names).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // A call wired in the prefab: the public parameterless method of that name on a component of the target object.
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;

        /// <summary>
        /// Finds the method by name on the first component of the target object that has one and
        /// calls it with no argument; Unity keeps the exact target object and can pass a fixed
        /// argument.
        /// </summary>
        internal void Invoke()
        {
            foreach (var c in target.GetComponents<Component>())
            {
                var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, m))();
                    return;
                }
            }
            Debug.LogWarning("UnityEvent: no method " + method + " on " + target.name);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> calls = new List<PersistentCall>();

        protected void Add(Delegate call) => listeners.Add(call);
        protected void Remove(Delegate call) => listeners.RemoveAll(d => d.Equals(call));

        // A copy, so a listener may remove itself or others while the event runs.
        protected Delegate[] Listeners() => listeners.ToArray();

        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => calls.Count;

        // Like Unity, the persistent calls run before the runtime listeners.
        protected void InvokePersistent()
        {
            foreach (var call in calls.ToArray())
                call.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in Listeners())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        /// <summary>
        /// The generic events in this stub run only the runtime listeners and skip persistent
        /// calls; Unity runs the persistent calls first for these too.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners())
                call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Listeners())
                call(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Listeners())
                call(arg0, arg1, arg2);
        }
    }
}
