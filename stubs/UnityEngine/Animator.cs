// Stand-in for UnityEngine.Animator: keeps its parameters and its current state. A state's clip is blank (no art): its length, the
// animation events it fires, by method name and time, and the curves that turn child objects on and off (SetCurve with GameObject's
// "m_IsActive", stepped), which the host's prefab gives the controller; the Animator calls those methods on its GameObject at their
// times and sets those objects' active state as it plays, as Unity does; a state whose clip does not animate an object puts back
// its default (Write Defaults). A trigger or bool that the host lists for a state enters it, so does a bool set false listed as
// "!name" and an integer listed as "name=value"; a condition written "State:condition" enters it only from that state, and a trigger
// set meanwhile stays set until the Animator enters that state (or it is reset), as Unity keeps a trigger no transition has taken.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;
        public AnimationState animationState => null;
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    public sealed class AnimationState { }

    public sealed class AnimationClip : Object
    {
        [SerializeField] internal float m_Length;
        [SerializeField] internal bool m_Loop;
        [SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        public float length { get => m_Length; set => m_Length = value; }
        public bool isLooping => m_Loop;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get => m_Loop ? WrapMode.Loop : WrapMode.Once; set => m_Loop = value == WrapMode.Loop; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set => m_Events = new List<AnimationEvent>(value); }
        /// <summary>
        /// Always false in this stub, even for a clip with no curves and no events; Unity reports
        /// true for such a clip.
        /// </summary>
        public bool empty => false;
        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);

        /// <summary>A curve the clip plays on an object below the Animator (by its path); the stand-in plays GameObject "m_IsActive".</summary>
        internal sealed class Binding
        {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }

        internal readonly List<Binding> m_Bindings = new List<Binding>();

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) m_Bindings.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
        }

        public void ClearCurves() => m_Bindings.Clear();
    }

    /// <summary>A state of a controller: its clip, the parameters that enter it (a trigger, a bool set true, or false as "!name", an integer as "name=value";
    /// "FromState:condition" only from that state) and where it goes when it ends.</summary>
    [Serializable]
    public sealed class AnimatorStateDefinition
    {
        public string name = "";
        public AnimationClip clip;
        public List<string> enteredBy = new List<string>();
        public string next = "";
    }

    public partial class RuntimeAnimatorController
    {
        [SerializeField] internal List<AnimatorStateDefinition> m_States = new List<AnimatorStateDefinition>();
        [SerializeField] internal string m_DefaultState = "";

        internal AnimatorStateDefinition Find(int hash) => m_States.FirstOrDefault(s => Animator.StringToHash(s.name) == hash);
        internal AnimatorStateDefinition Find(string name) => m_States.FirstOrDefault(s => s.name == name);
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal bool m_Loop;
        internal float m_Speed;

        public bool IsName(string name) => m_Name == name || (m_Name != null && name.EndsWith("." + m_Name));
        /// <summary>
        /// Always false here, so no tag ever matches; Unity compares the tag set on the state.
        /// </summary>
        public bool IsTag(string tag) => false;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public bool loop => m_Loop;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public int shortNameHash => Animator.StringToHash(m_Name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + (m_Name ?? ""));
        /// <summary>
        /// Unlike the real struct, which exposes tagHash, a state's actual tag is never reported in
        /// this stub.
        /// </summary>
        public int nameHash => fullPathHash;
        public int tagHash => 0;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip => m_Clip;
        /// <summary>
        /// Always 1 in this stub; Unity reports each clip's blend weight in the current state.
        /// </summary>
        public float weight => 1f;
    }

    [StandIn.System]
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static readonly List<Animator> s_Live = new List<Animator>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;

        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly Dictionary<GameObject, bool> m_ActiveDefaults = new Dictionary<GameObject, bool>();
        string m_State;
        float m_Time;
        bool m_StateChosen;

        static Animator()
        {
            Runtime.s_UpdateSystems.Add(UpdateAll);
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint crc = 0xFFFFFFFF;
                foreach (char ch in name ?? "")
                {
                    crc ^= (byte)ch;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                int h = (int)~crc;
                s_Names[h] = name;
                return h;
            }
        }

        static string NameOf(int hash) => s_Names.TryGetValue(hash, out var n) ? n : hash.ToString();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; m_StateChosen = false; EnsureState(); }
        }

        public float speed { get => m_Speed; set => m_Speed = value; }
        public AnimatorUpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool isInitialized => m_Controller != null;
        public bool hasBoundPlayables => m_Controller != null;
        public int layerCount => 1;
        public float playbackTime { get; set; }

        /// <summary>
        /// Only parameters that have been set are listed, and a set trigger is typed Bool. Unity
        /// lists every parameter the controller declares, each with its declared type, Trigger
        /// included.
        /// </summary>
        public AnimatorControllerParameter[] parameters =>
            m_Params.Select(p => new AnimatorControllerParameter
            {
                name = NameOf(p.Key),
                type = p.Value is float ? AnimatorControllerParameterType.Float : p.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Bool
            }).ToArray();

        public int parameterCount => m_Params.Count;

        internal override void StandInEnable()
        {
            s_Live.Add(this);
            if (!keepAnimatorControllerStateOnDisable) m_StateChosen = false;
            EnsureState();
        }

        internal override void StandInDisable() => s_Live.Remove(this);

        void EnsureState()
        {
            if (m_StateChosen || m_Controller == null) return;
            m_StateChosen = true;
            var def = m_Controller.Find(m_Controller.m_DefaultState) ?? m_Controller.m_States.FirstOrDefault();
            m_State = def?.name;
            m_Time = 0f;
        }

        AnimatorStateDefinition Current => m_Controller?.Find(m_State ?? "");

        void Enter(string state, float time)
        {
            m_StateChosen = true;
            m_State = state;
            m_Time = time;
            int kept = m_Params.FirstOrDefault(p => p.Value is string && m_Controller != null
                && m_Controller.m_States.Any(s => s.name != state && s.enteredBy.Contains(state + ":" + NameOf(p.Key)))).Key;
            if (kept != 0) Set(kept, "trigger");
        }

        // ---- parameters ----

        void Set(int hash, object value)
        {
            m_Params[hash] = value;
            if (m_Controller == null) return;
            string name = NameOf(hash);
            string condition = value is int i ? name + "=" + i : value is bool b ? (b ? name : "!" + name) : value is string ? name : null;
            if (condition == null) return;
            var target = m_Controller.m_States.FirstOrDefault(s => s.name != m_State && s.enteredBy.Any(e => Enters(e, condition)));
            if (target == null) return;
            if (value is string) m_Params.Remove(hash);
            Enter(target.name, 0f);
        }

        /// <summary>Whether a state's listed condition ("condition" or "FromState:condition") holds for the one just set.</summary>
        bool Enters(string entry, string condition)
        {
            int colon = entry.IndexOf(':');
            if (colon < 0) return entry == condition;
            return entry.Substring(0, colon) == m_State && entry.Substring(colon + 1) == condition;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Set(id, "trigger");
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { if (m_Params.TryGetValue(id, out var v) && v is string) m_Params.Remove(id); }
        public void SetBool(string name, bool value) => Set(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        /// <summary>
        /// Sets the value at once and ignores dampTime and deltaTime; Unity moves the value toward
        /// it over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Params.TryGetValue(id, out var v) && v is int i ? i : 0;
        public bool IsParameterControlledByCurve(string name) => false;

        // ---- states ----

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string shortName = stateName.Contains('.') ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            var def = m_Controller?.Find(shortName);
            float len = def?.clip != null ? def.clip.m_Length : 0f;
            Enter(shortName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * len);
        }
        public void Play(int stateNameHash) => Play(NameOf(stateNameHash), -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(NameOf(stateNameHash), layer, 0f);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Enter(stateName, fixedTime);
        /// <summary>
        /// The CrossFade overloads jump straight to the state and ignore the transition duration;
        /// Unity blends over that time, and IsInTransition stays false here.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) => Play(stateName, layer);
        public bool HasState(int layerIndex, int stateID) => m_Controller?.Find(stateID) != null;
        public void Rebind() { m_Params.Clear(); m_StateChosen = false; EnsureState(); }
        public void Update(float deltaTime) => Advance(deltaTime);
        public void StopPlayback() { }
        public void StartPlayback() { }
        /// <summary>
        /// The weight is ignored and GetLayerWeight always gives 1; likewise GetLayerIndex gives 0
        /// for any name, where Unity gives -1 for an unknown layer.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) => 1f;
        public int GetLayerIndex(string layerName) => 0;
        public string GetLayerName(int layerIndex) => "Base Layer";
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        /// <summary>
        /// A looping clip's time is wrapped back below its length, so normalizedTime stays under 1;
        /// Unity keeps counting, and the integer part is the number of completed loops.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var def = Current;
            float len = def?.clip != null ? def.clip.m_Length : 0f;
            bool loop = def?.clip != null && def.clip.m_Loop;
            return new AnimatorStateInfo
            {
                m_Name = m_State,
                m_Length = len,
                m_Loop = loop,
                m_Speed = m_Speed,
                m_NormalizedTime = len > 0f ? m_Time / len : (m_State != null ? 1f : 0f)
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var def = Current;
            return def?.clip != null ? new[] { new AnimatorClipInfo { m_Clip = def.clip } } : Array.Empty<AnimatorClipInfo>();
        }

        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;

        // ---- time ----

        static void UpdateAll()
        {
            foreach (var a in s_Live.ToArray())
            {
                if (a.m_Destroyed || !a.m_Live) continue;
                a.Advance((a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.m_Speed);
            }
        }

        void Advance(float dt)
        {
            AdvanceTime(dt);
            ApplyCurves();
        }

        void AdvanceTime(float dt)
        {
            EnsureState();
            var def = Current;
            if (def?.clip == null || dt <= 0f) return;
            string state = m_State;
            float len = def.clip.m_Length;
            float from = m_Time, to = m_Time + dt;
            m_Time = to;
            FireEvents(def, from, to, len);
            if (m_State != state || len <= 0f) return;
            if (to >= len)
            {
                if (def.clip.m_Loop)
                {
                    while (m_Time >= len && m_State == state)
                    {
                        m_Time -= len;
                        FireEvents(def, -1e-6f, m_Time, len);
                    }
                }
                else if (!string.IsNullOrEmpty(def.next)) Enter(def.next, 0f);
            }
        }

        /// <summary>Sets the objects the current clip animates to their value at its time; the others it animated before go back to
        /// their defaults.</summary>
        void ApplyCurves()
        {
            var clip = Current?.clip;
            if (m_ActiveDefaults.Count == 0 && (clip == null || clip.m_Bindings.Count == 0)) return;
            var animated = new HashSet<GameObject>();
            if (clip != null)
                foreach (var b in clip.m_Bindings)
                {
                    if (b.type != typeof(GameObject) || b.property != "m_IsActive" || b.curve == null || b.curve.length == 0) continue;
                    Transform t = b.path.Length == 0 ? transform : transform.Find(b.path);
                    if (t == null) continue;
                    GameObject go = t.gameObject;
                    if (!m_ActiveDefaults.ContainsKey(go)) m_ActiveDefaults[go] = go.activeSelf;
                    animated.Add(go);
                    float value = b.curve[0].value;
                    foreach (var key in b.curve.keys)
                        if (key.time <= m_Time) value = key.value;
                    bool active = value > 0.5f;
                    if (go.activeSelf != active) go.SetActive(active);
                }
            foreach (var pair in m_ActiveDefaults.ToList())
                if (!animated.Contains(pair.Key) && pair.Key != null && pair.Key.activeSelf != pair.Value) pair.Key.SetActive(pair.Value);
        }

        void FireEvents(AnimatorStateDefinition def, float from, float to, float len)
        {
            string state = m_State;
            foreach (var e in def.clip.m_Events.OrderBy(e => e.time).ToList())
            {
                if (!(e.time > from && e.time <= to) && !(from <= 0f && e.time == 0f && to > 0f && from == 0f)) continue;
                if (e.time > len && len > 0f) continue;
                e.animatorStateInfo = GetCurrentAnimatorStateInfo(0);
                foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (!mb.isActiveAndEnabled) continue;
                    var m = Messages.FindMethod(mb.GetType(), e.functionName, -1);
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    object arg = null;
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        arg = pt == typeof(float) ? e.floatParameter : pt == typeof(int) ? e.intParameter : pt == typeof(string) ? e.stringParameter
                            : pt == typeof(AnimationEvent) ? e : pt.IsEnum ? Enum.ToObject(pt, e.intParameter) : (object)e.objectReferenceParameter;
                    }
                    Messages.Guard(() => m.Invoke(mb, ps.Length == 1 ? new[] { arg } : null));
                }
                if (m_State != state) return;
            }
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        /// <summary>
        /// This Animation stub never plays: isPlaying is always false and both Play overloads
        /// return true without doing anything, whereas Unity plays the clip.
        /// </summary>
        public bool isPlaying => false;
        public bool Play() => true;
        public bool Play(string animation) => true;
        public void Stop() { }
    }
}
