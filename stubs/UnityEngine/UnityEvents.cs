// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (AddListener) and persistent ones (a target object and a
// method name, as the inspector stores them; Instantiate carries those over to the clone's own objects).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    /// <summary>A listener set in the inspector: a method of a target object, with an optional fixed argument.</summary>
    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName = "";
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument = "";
        public bool boolArgument;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;

        internal void Invoke(object[] eventArgs)
        {
            if (Object.IsNull(target) || callState == UnityEventCallState.Off) return;
            object[] args = mode switch
            {
                PersistentListenerMode.Void => Array.Empty<object>(),
                PersistentListenerMode.Object => new object[] { objectArgument },
                PersistentListenerMode.Int => new object[] { intArgument },
                PersistentListenerMode.Float => new object[] { floatArgument },
                PersistentListenerMode.String => new object[] { stringArgument },
                PersistentListenerMode.Bool => new object[] { boolArgument },
                _ => eventArgs
            };
            // This picks the first method with the stored name and argument count, walking up from
            // the target's own type, and ignores parameter types, whereas Unity also matches the
            // parameter types when it resolves a persistent call.
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null)
            {
                var prop = target.GetType().GetProperty(methodName, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && args.Length == 1) { prop.SetValue(target, args[0]); return; }
                Debug.LogError($"UnityEvent: {target.GetType().Name} has no method {methodName}");
                return;
            }
            var ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
                if (args[i] is int n && ps[i].ParameterType.IsEnum) args[i] = Enum.ToObject(ps[i].ParameterType, n);
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => m_PersistentCalls[index].callState = state;
        public UnityEventCallState GetPersistentListenerState(int index) => m_PersistentCalls[index].callState;
        public void RemoveAllListeners() => m_Calls.Clear();

        /// <summary>Adds a listener as the inspector would (it is kept by Instantiate), for the host's scenes and prefabs.</summary>
        public void AddPersistentCall(Object target, string methodName, PersistentListenerMode mode = PersistentListenerMode.EventDefined)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, mode = mode });

        /// <summary>A persistent listener with a fixed argument (int or enum, float, string, bool or an Object), as the inspector sets it.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
                case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
                case string str: call.mode = PersistentListenerMode.String; call.stringArgument = str; break;
                case Object o: call.mode = PersistentListenerMode.Object; call.objectArgument = o; break;
                default: call.mode = PersistentListenerMode.Int; call.intArgument = Convert.ToInt32(argument); break;
            }
            m_PersistentCalls.Add(call);
        }

        internal void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
        /// <summary>
        /// Only the last matching delegate is removed here, whereas Unity's RemoveListener removes
        /// every runtime listener that matches the same target and method.
        /// </summary>
        internal void RemoveCall(Delegate d)
        {
            int i = m_Calls.FindLastIndex(x => Equals(x, d));
            if (i >= 0) m_Calls.RemoveAt(i);
        }

        protected void InvokeAll(object[] args, Action<Delegate> invokeRuntime)
        {
            foreach (var p in m_PersistentCalls.ToList()) p.Invoke(args);
            foreach (var d in m_Calls.ToList())
            {
                try { invokeRuntime(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes) =>
            obj.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(Array.Empty<object>(), d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(new object[] { arg0, arg1, arg2 }, d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(new object[] { arg0, arg1, arg2, arg3 }, d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3));
    }
}
