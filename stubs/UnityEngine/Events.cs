// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime and persistent (serialized) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set up as in the inspector: a method of an Object, called by name; copied (and remapped) by Instantiate.</summary>
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;
    }

    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>For the host: adds a call to target.methodName(args), or with the event's own argument when args is empty.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = args ?? new object[0] });
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] args = call.arguments.Length > 0 ? call.arguments : eventArgs;
                MethodInfo m = Engine.FindMethod(call.target.GetType(), call.methodName, args.Length);
                if (m == null) { Debug.LogError("Method '" + call.methodName + "' not found on " + call.target.name); continue; }
                try { m.Invoke(call.target, m.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Runs an event handler; an exception is logged and counted, as the EventSystem does.</summary>
        internal static void Guard(Action a) { Call(a); }
    }
}
