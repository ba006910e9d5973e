// Stand-in for Unity's script messages: finds a script's Awake, Update, OnTriggerEnter2D… by name (any access level) and calls it,
// logging an exception the way the player does instead of stopping the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        internal sealed class Handlers
        {
            public Action Update;
            public Action FixedUpdate;
            public Action LateUpdate;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name on the type or its bases; paramCount -1 takes any count.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_Cache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    if (paramCount >= 0 && m.GetParameters().Length != paramCount) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            s_Cache[key] = found;
            return found;
        }

        internal static Handlers BuildHandlers(MonoBehaviour mb)
        {
            Type t = mb.GetType();
            return new Handlers
            {
                Update = Bind(mb, FindMethod(t, "Update", 0)),
                FixedUpdate = Bind(mb, FindMethod(t, "FixedUpdate", 0)),
                LateUpdate = Bind(mb, FindMethod(t, "LateUpdate", 0)),
            };
        }

        static Action Bind(object target, MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
            return () => m.Invoke(target, null);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls a parameterless message; a returned IEnumerator on a MonoBehaviour runs as a coroutine (as Start may).</summary>
        internal static bool Call(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            object r = Invoke(m, target, null);
            if (r is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return true;
        }

        /// <summary>Calls a message with its one argument, or without it where the script declares none.</summary>
        internal static void Call(Object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name, 1);
            if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
            {
                object r = Invoke(m, target, new[] { arg });
                if (r is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                return;
            }
            Call(target, name);
        }

        /// <summary>SendMessage and Invoke: a method with no parameter or with the one given.</summary>
        internal static void Send(MonoBehaviour mb, string name, object value)
        {
            if (value != null) Call(mb, name, value);
            else Call(mb, name);
        }
    }
}
