// Stand-in for Unity's engine: UnityEvent with runtime and persistent (scene-set) listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        protected void InvokePersistent(object value)
        {
            // Persistent calls here reach only methods on a MonoBehaviour target (through
            // Engine.Call) and SetActive on a GameObject target; Unity can call public methods and
            // property setters on any UnityEngine.Object target, such as a Transform.
            foreach (var (target, method, argument) in persistent.ToArray())
            {
                var mb = target as MonoBehaviour;
                if (mb != null) Engine.Call(mb, method, argument != null ? new[] { argument } : value != null ? new[] { value } : null);
                else if (target is GameObject go && go && method == "SetActive") go.SetActive((bool)(argument ?? value));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}
