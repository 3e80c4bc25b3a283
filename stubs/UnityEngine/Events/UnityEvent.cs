// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists (runtime listeners and the inspector's persistent calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_Calls = new List<Delegate>();
        // The inspector's calls (target object and method name), saved with the scene or prefab and copied by Instantiate.
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void AddCall(Delegate call)
        {
            if (call != null) m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        // Listeners added or removed while the event runs take effect from the next Invoke, as in Unity.
        protected List<Delegate> Calls() { return new List<Delegate>(m_Calls); }

        // Persistent calls run before the runtime listeners, as in Unity; the method takes the event's arguments
        // or, without parameters, none.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall c in new List<PersistentCall>(m_PersistentCalls))
            {
                if (c.m_Target == null) continue;
                Type type = c.m_Target.GetType();
                object[] a = c.m_Mode == PersistentListenerMode.Object ? new object[] { c.m_Arguments.m_ObjectArgument }
                    : c.m_Mode == PersistentListenerMode.Int ? new object[] { c.m_Arguments.m_IntArgument }
                    : c.m_Mode == PersistentListenerMode.String ? new object[] { c.m_Arguments.m_StringArgument } : args;
                System.Reflection.MethodInfo m = Engine.FindMethod(type, c.m_MethodName, a.Length) ?? Engine.FindMethod(type, c.m_MethodName, 0);
                if (m == null) continue;
                m.Invoke(c.m_Target, m.GetParameters().Length == 0 ? null : a);
            }
        }
    }

    // EventDefined: the method takes the event's arguments; Object, Int and String: the call's own argument (m_Arguments).
    public enum PersistentListenerMode { EventDefined = 0, Object = 2, Int = 3, String = 5 }

    [Serializable]
    public class ArgumentCache
    {
        public Object m_ObjectArgument;
        public int m_IntArgument;
        public string m_StringArgument;
    }

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public PersistentListenerMode m_Mode;
        public ArgumentCache m_Arguments;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
