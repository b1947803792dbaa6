// Stand-in for Unity's engine (UnityEngine.Events): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// A listener whose target is a UnityEngine.Object (a method of a component or asset, as a scene's
    /// persistent listener) is copied by Instantiate, rebound to the copy of its target; lambdas are not.
    /// A listener whose target was destroyed is skipped, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate call) => calls.Add(call);

        protected IEnumerable<Delegate> Live()
        {
            foreach (var call in calls.ToArray())
            {
                if (!(call.Target is Object o) || o != null)
                {
                    yield return call;
                }
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in calls)
            {
                if (call.Target is Object target && !call.Method.Name.StartsWith("<"))
                {
                    copy.calls.Add(map.TryGetValue(target, out var to) ? Delegate.CreateDelegate(call.GetType(), to, call.Method) : call);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in Live())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Live())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Live())
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}
