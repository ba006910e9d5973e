// Stand-in for Unity audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio.AudioMixer): nothing sounds; a source keeps
// its values and counts as playing for its clip's length (in real time, as audio ignores timeScale); a mixer keeps its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public AudioClip() { }

        public float length { get => m_Length; internal set => m_Length = value; }
        public int samples => (int)(m_Length * frequency);
        /// <summary>
        /// Fixed at 44100 here, whatever frequency Create was given; Unity reports the clip's own
        /// sample rate, so samples follows this value too.
        /// </summary>
        public int frequency => 44100;
        public int channels => 2;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        /// <summary>
        /// Always Loaded here; in Unity a clip can also be Unloaded, Loading or Failed.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] Audio.AudioMixerGroup m_Output;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] int m_Priority = 128;

        bool m_Playing;
        bool m_Paused;
        double m_StartedAt;
        float m_PausedAt;
        readonly List<(AudioClip clip, double end)> m_OneShots = new List<(AudioClip, double)>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public int priority { get => m_Priority; set => m_Priority = value; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        float Elapsed => m_Paused ? m_PausedAt : (float)(Time.realtimeSinceStartupAsDouble - m_StartedAt) * Math.Abs(m_Pitch);

        public bool isPlaying => IsClipPlaying || m_OneShots.Any(s => s.end > Time.realtimeSinceStartupAsDouble);

        bool IsClipPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (m_Loop) return true;
                if (m_Clip == null || Elapsed >= m_Clip.length) { m_Playing = false; return false; }
                return true;
            }
        }

        /// <summary>The clips sounding now: the source's clip and the one-shots not yet over (what the host's screen lists).</summary>
        public IEnumerable<AudioClip> PlayingClips()
        {
            if (IsClipPlaying) yield return m_Clip;
            foreach (var (c, end) in m_OneShots)
                if (end > Time.realtimeSinceStartupAsDouble) yield return c;
        }

        public float time
        {
            get => m_Clip == null || !m_Playing ? 0f : m_Loop && m_Clip.length > 0 ? Elapsed % m_Clip.length : Math.Min(Elapsed, m_Clip.length);
            set => m_StartedAt = Time.realtimeSinceStartupAsDouble - value;
        }

        public int timeSamples { get => (int)(time * 44100); set => time = value / 44100f; }

        internal override void StandInEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        internal override void StandInDisable() { m_Playing = false; m_OneShots.Clear(); }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Time.realtimeSinceStartupAsDouble;
        }

        /// <summary>
        /// The delay is ignored and playback starts at once; Unity holds the start back by that
        /// many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); m_StartedAt += delay; }
        /// <summary>
        /// Starts now rather than at the given DSP time, as Unity would.
        /// </summary>
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the one-shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            double now = Time.realtimeSinceStartupAsDouble;
            m_OneShots.RemoveAll(s => s.end <= now);
            if (clip != null && isActiveAndEnabled) m_OneShots.Add((clip, now + clip.length / Math.Max(0.0001f, Math.Abs(m_Pitch))));
        }

        public void Stop() { m_Playing = false; m_Paused = false; m_OneShots.Clear(); }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PausedAt = Elapsed;
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartedAt = Time.realtimeSinceStartupAsDouble - m_PausedAt / Math.Max(0.0001f, Math.Abs(m_Pitch));
        }

        /// <summary>
        /// Empty in this stub; Unity spawns a temporary object that plays the clip at the point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        /// <summary>
        /// Setting pause here pauses no source, unlike Unity.
        /// </summary>
        public static bool pause { get; set; }
    }

    public sealed class AudioReverbZone : Behaviour { }

    public sealed class AudioLowPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }

    public sealed class AudioHighPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer keeps the exposed parameters set on it.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        [SerializeField] List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        public AudioMixer() { }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            // Always true here; Unity returns false when no exposed parameter has this name.
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
        public bool ClearFloat(string name) => m_Params.Remove(name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (m_Groups.Count == 0) m_Groups.Add(new AudioMixerGroup { name = "Master", audioMixer = this });
            var found = m_Groups.Where(g => subPath == null || g.name.Contains(subPath)).ToArray();
            if (found.Length > 0) return found;
            // Where no group matches, this stub makes and returns one named subPath; Unity returns
            // an empty array.
            var group = new AudioMixerGroup { name = subPath, audioMixer = this };
            m_Groups.Add(group);
            return new[] { group };
        }

        /// <summary>
        /// Never null here; Unity returns null for a name with no snapshot.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        /// <summary>
        /// Empty, so no transition takes place, unlike Unity.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }

    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { }
    }
}
