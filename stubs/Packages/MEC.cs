// Stand-in for More Effective Coroutines (namespace MEC): IEnumerator<float> coroutines on the frame loop, each in its segment
// (Update, FixedUpdate, LateUpdate); a yielded value is the segment's local time to wait until.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// This stub has only the Update, FixedUpdate and LateUpdate segments; MEC also has others,
    /// such as SlowUpdate and EndOfFrame, which cannot be chosen here.
    /// </summary>
    public enum Segment { Invalid = -1, Update, FixedUpdate, LateUpdate }

    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        internal readonly int m_Id;

        internal CoroutineHandle(int id) => m_Id = id;

        public bool IsValid => m_Id != 0;
        public bool IsRunning => Timing.IsRunning(this);

        public bool Equals(CoroutineHandle other) => m_Id == other.m_Id;
        public override bool Equals(object obj) => obj is CoroutineHandle h && Equals(h);
        public override int GetHashCode() => m_Id;
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a.m_Id == b.m_Id;
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a.m_Id != b.m_Id;
    }

    /// <summary>
    /// In MEC, Timing is a MonoBehaviour. In this stub it is a static class whose segments run from
    /// the runtime's update, fixed and late lists. Each reset clears every coroutine and all three
    /// clocks.
    /// </summary>
    [StandIn.System]
    public static class Timing
    {
        sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public Segment Segment;
            public string Tag;
            public float WaitUntil;
            public bool Done;
        }

        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly double[] s_Clock = new double[3];
        static int s_NextId;

        /// <summary>Yield it to resume on the segment's next frame.</summary>
        public const float WaitForOneFrame = float.NegativeInfinity;

        public static float LocalTime { get; private set; }
        public static float DeltaTime { get; private set; }

        static Timing()
        {
            Runtime.s_UpdateSystems.Add(() => Process(Segment.Update));
            Runtime.s_FixedSystems.Add(() => Process(Segment.FixedUpdate));
            Runtime.s_LateSystems.Add(() => Process(Segment.LateUpdate));
            Runtime.s_ResetHandlers.Add(() =>
            {
                s_Routines.Clear();
                Array.Clear(s_Clock, 0, s_Clock.Length);
                LocalTime = DeltaTime = 0f;
            });
        }

        public static float WaitForSeconds(float waitTime) => float.IsNaN(waitTime) ? LocalTime : LocalTime + waitTime;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment) => RunCoroutine(coroutine, segment, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag) => RunCoroutine(coroutine, Segment.Update, tag);

        /// <summary>Starts a coroutine: its first step runs now, the rest in its segment.</summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            if (coroutine == null || segment == Segment.Invalid) return new CoroutineHandle();
            var r = new Routine { Id = ++s_NextId, Body = coroutine, Segment = segment, Tag = tag };
            s_Routines.Add(r);
            Step(r);
            return new CoroutineHandle(r.Id);
        }

        public static bool IsRunning(CoroutineHandle handle) => handle.IsValid && s_Routines.Any(r => r.Id == handle.m_Id && !r.Done);

        public static int KillCoroutines() => Kill(r => true);
        public static int KillCoroutines(CoroutineHandle handle) => Kill(r => r.Id == handle.m_Id);
        public static int KillCoroutines(string tag) => Kill(r => r.Tag == tag);

        static int Kill(Func<Routine, bool> which)
        {
            int n = 0;
            foreach (var r in s_Routines.Where(r => !r.Done && which(r)).ToList())
            {
                r.Done = true;
                n++;
            }
            s_Routines.RemoveAll(r => r.Done);
            return n;
        }

        static void Process(Segment segment)
        {
            int i = (int)segment;
            DeltaTime = Time.deltaTime;
            s_Clock[i] += DeltaTime;
            LocalTime = (float)s_Clock[i];
            foreach (var r in s_Routines.Where(r => r.Segment == segment).ToList())
                if (!r.Done && r.WaitUntil <= LocalTime) Step(r);
            s_Routines.RemoveAll(r => r.Done);
        }

        static void Step(Routine r)
        {
            try
            {
                if (r.Body.MoveNext()) r.WaitUntil = r.Body.Current;
                else r.Done = true;
            }
            catch (Exception e)
            {
                r.Done = true;
                Debug.LogException(e);
            }
        }
    }
}
