// Engine stand-in: UnityEngine.Events. Invoke calls the persistent calls (set in a prefab, as the inspector does),
// then the listeners added at run time, in order. Run-time listeners are not serialized, so a clone made by Instantiate
// starts with none, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call set in the inspector: a method of a target object, with a fixed argument or the event's own.</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        internal void Invoke(object[] eventArgs)
        {
            var methodInfo = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length <= 1);
            var parameters = methodInfo.GetParameters();
            var args = parameters.Length == 0 ? new object[0]
                : argument != null ? new[] { Convert.ChangeType(argument, parameters[0].ParameterType) }
                : eventArgs;
            methodInfo.Invoke(target, args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> calls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> _listeners;

        internal List<Delegate> Listeners => _listeners ?? (_listeners = new List<Delegate>());

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected void Add(Delegate listener)
        {
            Listeners.Add(listener);
        }

        /// <summary>
        /// Only the last listener equal to the given delegate is removed in this stub, while
        /// Unity's RemoveListener removes every listener that matches it.
        /// </summary>
        protected void Remove(Delegate listener)
        {
            var index = Listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                Listeners.RemoveAt(index);
            }
        }

        protected Delegate[] Snapshot(params object[] args)
        {
            foreach (var call in calls)
            {
                call.Invoke(args);
            }

            return Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot(arg0))
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Snapshot(arg0, arg1))
            {
                call(arg0, arg1);
            }
        }
    }
}
