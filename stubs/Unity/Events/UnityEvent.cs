// Stand-in for the game engine's UnityEvent and UnityAction (UnityEngine.Events); see README.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener saved with the scene: a target object and the name of its method.</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
    }

    /// <summary>
    /// An event with persistent (scene) listeners, copied by Instantiate, and runtime listeners, which are not.
    /// A listener that throws is logged and the others still run.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>The event's argument type, or null for an event without one.</summary>
        internal abstract Type ArgumentType { get; }

        /// <summary>Host side: wires target.methodName as the scene would (no argument, or one of the event's type).</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            if (FindMethod(target, methodName) is null)
            {
                throw new ArgumentException($"{target.GetType().Name} has no method {methodName} fitting this event.");
            }
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        private MethodInfo FindMethod(Object target, string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo withoutArgument = null;
            for (var t = target.GetType(); t is not null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != methodName)
                    {
                        continue;
                    }
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ArgumentType is not null && ps[0].ParameterType.IsAssignableFrom(ArgumentType))
                    {
                        return m;
                    }
                    if (ps.Length == 0)
                    {
                        withoutArgument ??= m;
                    }
                }
            }
            return withoutArgument;
        }

        protected void InvokePersistent(object argument)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (!call.target)
                {
                    continue;
                }
                var method = FindMethod(call.target, call.methodName);
                if (method is null)
                {
                    Debug.LogError($"Missing method {call.methodName} on {call.target}.");
                    continue;
                }
                object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
                Guard(() => method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null));
            }
        }

        protected static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        internal override Type ArgumentType => null;

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.RemoveAll(l => l.Equals(call));

        /// <summary>Removes the runtime listeners (not the persistent ones).</summary>
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var listener in _listeners.ToArray())
            {
                Guard(() => listener());
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        internal override Type ArgumentType => typeof(T0);

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => _listeners.RemoveAll(l => l.Equals(call));

        /// <summary>Removes the runtime listeners (not the persistent ones).</summary>
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var listener in _listeners.ToArray())
            {
                Guard(() => listener(arg0));
            }
        }
    }
}
