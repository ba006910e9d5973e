// Stand-in for small Unity modules the game imports: Unity.Mathematics (quaternion), UnityEngine.Video (a VideoPlayer plays its
// clip for the clip's length), UnityEngine.Tilemaps, UnityEngine.Animations (an active PositionConstraint follows its sources each
// LateUpdate), UnityEngine.Profiling (the process's real memory figures), UnityEngine.Assertions, UnityEngine.Networking (no
// network: requests fail), and the namespaces the game names without using them (Windows, PlayerLoop, VirtualTexturing).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float4
    {
        public float x, y, z, w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    [Serializable]
    public struct quaternion
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w) => value = new float4(x, y, z, w);

        public static implicit operator Quaternion(quaternion q) => new Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);
        public static implicit operator quaternion(Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        [SerializeField] double m_Length;

        public double length => m_Length;
    }

    /// <summary>Plays its clip on the game clock (no picture): at the clip's end it raises loopPointReached, then loops or stops.</summary>
    [StandIn.System]
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static readonly List<VideoPlayer> s_Live = new List<VideoPlayer>();

        [SerializeField] VideoClip m_Clip;
        [SerializeField] string m_Url = "";
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping;

        bool m_Playing;
        bool m_Paused;
        double m_Time;

        public event EventHandler loopPointReached;

        static VideoPlayer()
        {
            Runtime.s_UpdateSystems.Add(Tick);
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                m_Time = 0;
            }
        }

        public string url { get => m_Url; set => m_Url = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isLooping { get => m_Looping; set => m_Looping = value; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public double time { get => m_Time; set => m_Time = Math.Max(0, value); }
        public double length => m_Clip != null ? m_Clip.length : 0;

        internal override void StandInEnable()
        {
            s_Live.Add(this);
            if (m_PlayOnAwake) Play();
        }

        internal override void StandInDisable()
        {
            s_Live.Remove(this);
            Stop();
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0;
        }

        static void Tick()
        {
            foreach (var p in s_Live.ToList())
            {
                if (!p.isPlaying || p.m_Destroyed || (p.m_Clip == null && string.IsNullOrEmpty(p.m_Url))) continue;
                double len = p.length;
                p.m_Time += Time.deltaTime;
                // A player that has only a url has a length of 0 here. Unless it loops, its first
                // tick stops it and raises loopPointReached. Unity would play the video at that
                // url instead.
                if (p.m_Time < len || (len <= 0 && p.m_Looping)) continue;
                if (p.m_Looping) p.m_Time = len > 0 ? p.m_Time % len : 0;
                else p.m_Playing = false;
                p.loopPointReached?.Invoke(p);
            }
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class TilemapRenderer : Renderer { }
}

namespace UnityEngine.Animations
{
    [Serializable]
    public struct ConstraintSource
    {
        [SerializeField] Transform m_SourceTransform;
        [SerializeField] float m_Weight;

        public Transform sourceTransform { get => m_SourceTransform; set => m_SourceTransform = value; }
        public float weight { get => m_Weight; set => m_Weight = value; }
    }

    /// <summary>
    /// While constraintActive, moves its transform each LateUpdate to the weighted average of its sources' positions plus
    /// translationOffset (blended from translationAtRest by weight). Sources whose weights add up to 0 leave it where it is.
    /// </summary>
    [StandIn.System]
    public sealed class PositionConstraint : Behaviour
    {
        static readonly List<PositionConstraint> s_Live = new List<PositionConstraint>();

        [SerializeField] bool m_Active;
        [SerializeField] float m_Weight = 1f;
        [SerializeField] bool m_Locked;
        [SerializeField] Vector3 m_TranslationAtRest;
        [SerializeField] Vector3 m_TranslationOffset;
        [SerializeField] List<ConstraintSource> m_Sources = new List<ConstraintSource>();

        static PositionConstraint()
        {
            Runtime.s_LateSystems.Add(() =>
            {
                foreach (var c in s_Live.ToList()) if (!c.m_Destroyed) c.Apply();
            });
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        internal override void StandInEnable() => s_Live.Add(this);
        internal override void StandInDisable() => s_Live.Remove(this);

        public bool constraintActive { get => m_Active; set => m_Active = value; }
        public float weight { get => m_Weight; set => m_Weight = value; }
        public bool locked { get => m_Locked; set => m_Locked = value; }
        public Vector3 translationAtRest { get => m_TranslationAtRest; set => m_TranslationAtRest = value; }
        public Vector3 translationOffset { get => m_TranslationOffset; set => m_TranslationOffset = value; }
        public int sourceCount => m_Sources.Count;

        public int AddSource(ConstraintSource source)
        {
            m_Sources.Add(source);
            return m_Sources.Count - 1;
        }

        public void RemoveSource(int index) => m_Sources.RemoveAt(index);
        public ConstraintSource GetSource(int index) => m_Sources[index];
        public void SetSource(int index, ConstraintSource source) => m_Sources[index] = source;

        void Apply()
        {
            if (!m_Active) return;
            Vector3 sum = Vector3.zero;
            float total = 0f;
            foreach (var s in m_Sources)
            {
                if (s.sourceTransform == null || s.weight <= 0f) continue;
                sum += s.sourceTransform.position * s.weight;
                total += s.weight;
            }
            if (total <= 0f) return;
            Vector3 target = sum / total + m_TranslationOffset;
            transform.position = Vector3.LerpUnclamped(m_TranslationAtRest, target, Mathf.Clamp01(m_Weight));
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>
    /// Unity's Profiler reports memory held by Unity's own allocators and managed heap. Here the
    /// first two figures come from the operating system's view of the whole process, so they do not
    /// match what a player reports.
    /// </summary>
    public static class Profiler
    {
        /// <summary>Memory the process uses (its working set).</summary>
        public static long GetTotalAllocatedMemoryLong() => Environment.WorkingSet;

        /// <summary>Memory the process holds: its private bytes, at least what it uses.</summary>
        public static long GetTotalReservedMemoryLong()
        {
            using var p = System.Diagnostics.Process.GetCurrentProcess();
            return Math.Max(p.PrivateMemorySize64, Environment.WorkingSet);
        }

        /// <summary>The managed heap in use.</summary>
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>A failed assertion is logged as an assertion (LogType.Assert), as in a player build; the game goes on.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Fail("Value was False", message);
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition) Fail("Value was True", message);
        }

        public static void IsNull<T>(T value, string message = null) where T : class
        {
            if (!IsNullValue(value)) Fail($"{value} should be null.", message);
        }

        public static void IsNotNull<T>(T value, string message = null) where T : class
        {
            if (IsNullValue(value)) Fail("Value was Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are not equal.\nExpected: {expected} == {actual}", message);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are equal.\nExpected: {expected} != {actual}", message);
        }

        static bool IsNullValue(object value) => value is Object o ? o == null : value == null;

        static void Fail(string failure, string message) =>
            Debug.LogAssertion("Assertion failed. " + failure + (string.IsNullOrEmpty(message) ? "" : "\n" + message));
    }
}

namespace UnityEngine.Networking
{
    /// <summary>There is no network here: a request fails with a connection error.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;
        public long responseCode => 0;

        public UnityWebRequest(string url) => this.url = url;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}

namespace UnityEngine.Windows
{
    /// <summary>
    /// In this stub the folder is always an empty string. Unity gives the path of the folder where
    /// crash reports are written.
    /// </summary>
    public static class CrashReporting
    {
        public static string crashReportFolder => "";
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>The player loop's time-update phase (a marker type, as in Unity).</summary>
    public struct TimeUpdate { }
}

namespace UnityEngine.Rendering.VirtualTexturing
{
    public static class Debugging
    {
        /// <summary>
        /// In this stub the flag is only stored and has no effect. In Unity, setting it turns on
        /// the debug display of virtual-texturing tiles.
        /// </summary>
        public static bool debugTilesEnabled { get; set; }
    }
}
