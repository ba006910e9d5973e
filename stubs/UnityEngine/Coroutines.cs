// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitWhile,
// WaitForEndOfFrame, WaitForFixedUpdate, nested IEnumerators, waiting on another Coroutine or an AsyncOperation) and MonoBehaviour.Invoke.
// A custom yield instruction (WaitUntil, WaitWhile, WaitForSecondsRealtime) is first asked whether to keep waiting in a later
// coroutine pass, as Unity queries keepWaiting in its coroutine pass and not when it is yielded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal string m_MethodName;
        internal bool m_Done;
        internal int m_LastFrame = -1;
        internal object m_Waiting;
        internal double m_WaitUntil;
        internal Coroutines.Wait m_Wait;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntil = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0) m_WaitUntil = Time.realtimeSinceStartupAsDouble + waitTime;
                bool wait = Time.realtimeSinceStartupAsDouble < m_WaitUntil;
                if (!wait) m_WaitUntil = -1;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public bool isDone => m_IsDone;
        /// <summary>
        /// Progress is fixed at 0.9 until Complete runs and 1 after it; Unity's value grows as the
        /// load goes on and stops at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress => m_IsDone ? 1f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        Action<AsyncOperation> m_Completed;

        internal void Complete()
        {
            m_IsDone = true;
            var c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Other }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Reset() => s_All.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner?.m_Coroutines.Remove(c);
            s_All.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            c.m_LastFrame = Time.frameCount;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_Waiting = null;
                switch (y)
                {
                    case null:
                        c.m_Wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        c.m_Wait = Wait.Seconds;
                        c.m_WaitUntil = Time.timeAsDouble + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_Wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.m_Wait = Wait.FixedUpdate;
                        return;
                    case CustomYieldInstruction custom:
                        c.m_Stack.Push(custom);
                        c.m_Wait = Wait.NextFrame;
                        return;
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        c.m_Wait = Wait.Other;
                        c.m_Waiting = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_Wait = Wait.Other;
                        c.m_Waiting = op;
                        return;
                    default:
                        c.m_Wait = Wait.NextFrame;
                        return;
                }
            }
        }

        static bool Ready(Coroutine c, Wait phase)
        {
            switch (c.m_Wait)
            {
                case Wait.NextFrame: return phase == Wait.NextFrame && c.m_LastFrame != Time.frameCount;
                case Wait.Seconds: return phase == Wait.NextFrame && c.m_LastFrame != Time.frameCount && Time.timeAsDouble >= c.m_WaitUntil;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
                case Wait.FixedUpdate: return phase == Wait.FixedUpdate;
                default:
                    if (phase != Wait.NextFrame) return false;
                    if (c.m_Waiting is Coroutine o) return o.m_Done;
                    if (c.m_Waiting is AsyncOperation a) return a.isDone;
                    return true;
            }
        }

        /// <summary>Resumes the coroutines that wait on the given point of the frame.</summary>
        internal static void Run(Wait phase)
        {
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Stop(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float Repeat;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() => s_Entries.Clear();

        internal static void Schedule(MonoBehaviour owner, string method, float time, float repeat)
            => s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.timeAsDouble + time, Repeat = repeat });

        internal static void Cancel(MonoBehaviour owner, string method) => s_Entries.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) => s_Entries.Exists(e => e.Owner == owner && (method == null || e.Method == method));

        internal static void Run()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (ReferenceEquals(e.Owner, null) || e.Owner.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (UnityEngine.Time.timeAsDouble < e.Time) continue;
                if (e.Repeat > 0) e.Time += e.Repeat; else s_Entries.Remove(e);
                Messages.Send(e.Owner, e.Method, null);
            }
        }
    }
}
