// Stand-in for the Input System's actions (InputAction, InputActionMap, InputActionAsset from .inputactions JSON, InputBinding,
// InputActionReference): enabled state, bindings and overrides resolved to controls, and the started/performed/canceled phases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public interface IInputInteraction
    {
        void Reset();
    }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        ReadOnlyArray<InputDevice>? devices { get; set; }
        ReadOnlyArray<InputControlScheme> controlSchemes { get; }
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding mask, out InputAction action);
    }

    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        [Flags]
        public enum DisplayStringOptions { DontUseShortDisplayNames = 1, DontOmitDevice = 2, DontIncludeInteractions = 4, IgnoreBindingOverrides = 8 }

        [SerializeField] string m_Name;
        [SerializeField] string m_Id;
        [SerializeField] string m_Path;
        [SerializeField] string m_Interactions;
        [SerializeField] string m_Processors;
        [SerializeField] string m_Groups;
        [SerializeField] string m_Action;
        [SerializeField] bool m_IsComposite;
        [SerializeField] bool m_IsPartOfComposite;
        string m_OverridePath;
        string m_OverrideInteractions;
        string m_OverrideProcessors;

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this = default;
            m_Path = path;
            m_Action = action;
            m_Groups = groups;
            m_Processors = processors;
            m_Interactions = interactions;
            m_Name = name;
        }

        public string name { get => m_Name; set => m_Name = value; }
        public Guid id { get => Guid.TryParse(m_Id, out var g) ? g : default; set => m_Id = value.ToString(); }
        internal string idString { get => m_Id; set => m_Id = value; }
        public string path { get => m_Path; set => m_Path = value; }
        public string overridePath { get => m_OverridePath; set => m_OverridePath = value; }
        public string effectivePath => m_OverridePath ?? m_Path;
        public string interactions { get => m_Interactions; set => m_Interactions = value; }
        public string overrideInteractions { get => m_OverrideInteractions; set => m_OverrideInteractions = value; }
        public string effectiveInteractions => m_OverrideInteractions ?? m_Interactions;
        public string processors { get => m_Processors; set => m_Processors = value; }
        public string overrideProcessors { get => m_OverrideProcessors; set => m_OverrideProcessors = value; }
        public string effectiveProcessors => m_OverrideProcessors ?? m_Processors;
        public string groups { get => m_Groups; set => m_Groups = value; }
        public string action { get => m_Action; set => m_Action = value; }
        public bool isComposite { get => m_IsComposite; set => m_IsComposite = value; }
        public bool isPartOfComposite { get => m_IsPartOfComposite; set => m_IsPartOfComposite = value; }
        public bool hasOverrides => m_OverridePath != null || m_OverrideInteractions != null || m_OverrideProcessors != null;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        public static InputBinding MaskByGroups(params string[] groups) =>
            new InputBinding { groups = string.Join(Separator.ToString(), groups.Where(g => !string.IsNullOrEmpty(g))) };

        internal static IEnumerable<string> Split(string list) =>
            (list ?? "").Split(Separator).Select(s => s.Trim()).Where(s => s.Length > 0);

        /// <summary>Whether a binding matches this one used as a mask: every field set here must agree.</summary>
        public bool Matches(InputBinding binding)
        {
            if (m_Name != null && !string.Equals(m_Name, binding.m_Name, StringComparison.OrdinalIgnoreCase)) return false;
            if (m_Path != null && !string.Equals(m_Path, binding.m_Path, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(m_Path, binding.effectivePath, StringComparison.OrdinalIgnoreCase)) return false;
            if (m_Groups != null)
            {
                var wanted = Split(m_Groups).ToList();
                if (wanted.Count > 0 && !Split(binding.m_Groups).Any(g => wanted.Contains(g, StringComparer.OrdinalIgnoreCase))) return false;
            }
            if (m_Action != null && !string.Equals(m_Action, binding.m_Action, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.IsNullOrEmpty(m_Id) && id != binding.id) return false;
            return true;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(m_Action)) sb.Append(m_Action).Append(':');
            sb.Append(effectivePath);
            if (!string.IsNullOrEmpty(m_Groups)) sb.Append('[').Append(m_Groups).Append(']');
            return sb.ToString();
        }

        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null) =>
            ToDisplayString(out _, out _, options, control);

        public string ToDisplayString(out string deviceLayoutName, out string controlPath, DisplayStringOptions options = default, InputControl control = null)
        {
            string p = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? m_Path : effectivePath;
            var segs = InputControlPath.Parse(p);
            deviceLayoutName = segs.Count > 0 ? segs[0].Layout ?? segs[0].Name : null;
            controlPath = segs.Count > 1 ? string.Join("/", p.Split('/').Where(s => s.Length > 0).Skip(1)) : null;
            if (m_IsComposite) return "";
            var opt = (options & DisplayStringOptions.DontOmitDevice) != 0 ? InputControlPath.HumanReadableStringOptions.None : InputControlPath.HumanReadableStringOptions.OmitDevice;
            return InputControlPath.ToHumanReadableString(p, opt, control);
        }

        public bool Equals(InputBinding other) =>
            string.Equals(effectivePath, other.effectivePath, StringComparison.OrdinalIgnoreCase)
            && string.Equals(effectiveInteractions, other.effectiveInteractions, StringComparison.OrdinalIgnoreCase)
            && string.Equals(effectiveProcessors, other.effectiveProcessors, StringComparison.OrdinalIgnoreCase)
            && string.Equals(m_Groups, other.m_Groups, StringComparison.OrdinalIgnoreCase)
            && string.Equals(m_Action, other.m_Action, StringComparison.OrdinalIgnoreCase)
            && string.Equals(m_Name, other.m_Name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is InputBinding b && Equals(b);
        public override int GetHashCode() => (effectivePath ?? "").ToLowerInvariant().GetHashCode() ^ (m_Action ?? "").ToLowerInvariant().GetHashCode();
        public static bool operator ==(InputBinding left, InputBinding right) => left.Equals(right);
        public static bool operator !=(InputBinding left, InputBinding right) => !left.Equals(right);
    }

    [Serializable]
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        [Serializable]
        public struct DeviceRequirement
        {
            [SerializeField] string m_ControlPath;
            [SerializeField] bool m_Optional;
            [SerializeField] bool m_OR;

            public string controlPath { get => m_ControlPath; set => m_ControlPath = value; }
            public bool isOptional { get => m_Optional; set => m_Optional = value; }
            public bool isOR { get => m_OR; set => m_OR = value; }
            public bool isAND { get => !m_OR; set => m_OR = !value; }
            public override string ToString() => m_ControlPath + (m_Optional ? " (Optional)" : "");
        }

        [SerializeField] string m_Name;
        [SerializeField] string m_BindingGroup;
        [SerializeField] DeviceRequirement[] m_DeviceRequirements;

        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            m_Name = name;
            m_BindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            m_DeviceRequirements = devices?.ToArray() ?? Array.Empty<DeviceRequirement>();
        }

        public string name => m_Name;
        public string bindingGroup { get => m_BindingGroup; set => m_BindingGroup = value; }
        public ReadOnlyArray<DeviceRequirement> deviceRequirements => m_DeviceRequirements ?? Array.Empty<DeviceRequirement>();

        /// <summary>Whether a device fills one of the scheme's requirements.</summary>
        public bool SupportsDevice(InputDevice device) =>
            device != null && deviceRequirements.Any(r => InputControlPath.Matches(r.controlPath, device));

        /// <summary>Whether the connected devices meet the scheme's required (not optional) devices.</summary>
        internal bool IsSatisfied(IEnumerable<InputDevice> devices)
        {
            var list = devices.ToList();
            bool ok = true;
            foreach (var r in deviceRequirements)
            {
                bool found = list.Any(d => InputControlPath.Matches(r.controlPath, d));
                if (r.isOR) ok |= found;
                else if (!r.isOptional) ok &= found;
            }
            return ok && deviceRequirements.Count > 0;
        }

        public bool Equals(InputControlScheme other) => string.Equals(m_Name, other.m_Name, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is InputControlScheme s && Equals(s);
        public override int GetHashCode() => (m_Name ?? "").ToLowerInvariant().GetHashCode();
        public override string ToString() => m_Name;
        public static bool operator ==(InputControlScheme left, InputControlScheme right) => left.Equals(right);
        public static bool operator !=(InputControlScheme left, InputControlScheme right) => !left.Equals(right);
    }

    [Serializable]
    public sealed class InputAction : IDisposable
    {
        [SerializeField] string m_Name;
        [SerializeField] InputActionType m_Type;
        [SerializeField] string m_ExpectedControlType;
        [SerializeField] string m_Id;
        [SerializeField] string m_Processors;
        [SerializeField] string m_Interactions;
        [SerializeField] internal InputBinding[] m_SingletonActionBindings;
        [SerializeField] bool m_InitialStateCheck;

        internal InputActionMap m_ActionMap;
        bool m_Enabled;
        InputActionPhase m_Phase;
        object m_Value;
        InputControl m_ActiveControl;
        double m_StartTime;
        int m_PressStamp, m_ReleaseStamp, m_PerformedStamp;
        InputControl[] m_Controls;
        int m_ControlsVersion = -1;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        InputAction() { }

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null,
            string processors = null, string expectedControlType = null)
        {
            m_Name = name;
            m_Type = type;
            m_Interactions = interactions;
            m_Processors = processors;
            m_ExpectedControlType = expectedControlType;
            m_Id = Guid.NewGuid().ToString();
            m_SingletonActionBindings = string.IsNullOrEmpty(binding)
                ? Array.Empty<InputBinding>()
                : new[] { new InputBinding(binding, name) { id = Guid.NewGuid() } };
        }

        internal static InputAction FromData(string name, InputActionType type, string id, string expectedControlType, string processors, string interactions, bool initialStateCheck) =>
            new InputAction
            {
                m_Name = name,
                m_Type = type,
                m_Id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id,
                m_ExpectedControlType = expectedControlType,
                m_Processors = processors,
                m_Interactions = interactions,
                m_InitialStateCheck = initialStateCheck,
            };

        public string name => m_Name;
        public InputActionType type => m_Type;

        public Guid id
        {
            get
            {
                if (!Guid.TryParse(m_Id, out var g))
                {
                    g = Guid.NewGuid();
                    m_Id = g.ToString();
                }
                return g;
            }
        }

        public string expectedControlType { get => m_ExpectedControlType; set => m_ExpectedControlType = value; }
        public string processors => m_Processors;
        public string interactions => m_Interactions;
        public bool wantsInitialStateCheck { get => m_InitialStateCheck || m_Type == InputActionType.Value; set => m_InitialStateCheck = value; }
        public InputActionMap actionMap => m_ActionMap;
        public ReadOnlyArray<InputBinding> bindings => BindingIndices().Select(i => BindingAt(i)).ToArray();
        public InputActionPhase phase => m_Enabled ? m_Phase : InputActionPhase.Disabled;
        public bool enabled => m_Enabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public bool triggered => WasPerformedThisFrame();
        public InputControl activeControl => m_Enabled ? m_ActiveControl : null;
        public Type valueType => m_Value?.GetType() ?? Zero.GetType();

        /// <summary>The controls of the connected devices the bindings resolve to, in binding order: one per non-composite binding
        /// path (composite parts included) whose device is connected, as in Unity (a gamepad's bindings give none while no gamepad
        /// is plugged in); a wildcard path resolves to every matching control of the connected devices.</summary>
        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                if (m_Controls == null || m_ControlsVersion != InputRuntime.s_BindingsVersion)
                {
                    var list = new List<InputControl>();
                    var mask = EffectiveMask;
                    foreach (var b in bindings)
                    {
                        if (b.isComposite || string.IsNullOrEmpty(b.effectivePath)) continue;
                        if (mask.HasValue && !mask.Value.Matches(b)) continue;
                        list.AddRange(InputRuntime.Resolve(b.effectivePath).Where(c => c.device != null && c.device.added));
                    }
                    m_Controls = list.ToArray();
                    m_ControlsVersion = InputRuntime.s_BindingsVersion;
                }
                return m_Controls;
            }
        }

        InputBinding? EffectiveMask => m_ActionMap?.bindingMask ?? m_ActionMap?.asset?.bindingMask;

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
            m_Value = null;
            InputRuntime.OnEnabled(this);
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            bool wasInProgress = inProgress;
            m_Enabled = false;
            InputRuntime.OnDisabled(this);
            if (wasInProgress) Fire(InputActionPhase.Canceled, canceled);
            ResetState();
        }

        internal void ResetState()
        {
            m_Phase = m_Enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
            m_Value = null;
            m_ActiveControl = null;
            m_PressStamp = m_ReleaseStamp = m_PerformedStamp = 0;
        }

        /// <summary>Forgets the enabled state without callbacks (the engine was reset).</summary>
        internal void ForceDisabled()
        {
            m_Enabled = false;
            ResetState();
        }

        public void Reset()
        {
            if (inProgress) Fire(InputActionPhase.Canceled, canceled);
            ResetState();
        }

        public void Dispose() => Disable();

        /// <summary>
        /// ReadValue returns the raw value without running the action's or bindings' processors,
        /// unlike Unity, which applies processors such as invert or normalize before handing the
        /// value out.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => m_Enabled ? Convert<TValue>(m_Value) : default;

        public object ReadValueAsObject() => m_Enabled && m_Value != null && !IsZero(m_Value) ? m_Value : null;

        /// <summary>
        /// IsPressed compares against a fixed 0.5 threshold in this stub, unlike Unity, which takes
        /// the press point from the Input System settings.
        /// </summary>
        public bool IsPressed() => m_Enabled && Magnitude(m_Value) >= ButtonPressPoint;
        public bool IsInProgress() => inProgress;
        public bool WasPressedThisFrame() => m_Enabled && m_PressStamp == Stamp;
        public bool WasReleasedThisFrame() => m_Enabled && m_ReleaseStamp == Stamp;
        public bool WasPerformedThisFrame() => m_Enabled && m_PerformedStamp == Stamp;

        public override string ToString()
        {
            string n = m_ActionMap != null ? $"{m_ActionMap.name}/{m_Name}" : m_Name ?? "<Unnamed>";
            var c = controls;
            return c.Count == 0 ? n : n + "[" + string.Join(",", c.Select(x => x.path)) + "]";
        }

        // ---------------- bindings ----------------

        internal bool OwnsBinding(InputBinding b)
        {
            string a = b.action;
            if (string.IsNullOrEmpty(a)) return false;
            if (string.Equals(a, m_Name, StringComparison.OrdinalIgnoreCase)) return true;
            if (m_ActionMap != null && string.Equals(a, m_ActionMap.name + "/" + m_Name, StringComparison.OrdinalIgnoreCase)) return true;
            return Guid.TryParse(a, out var g) && g == id;
        }

        /// <summary>The indices, in the array that holds them (the map's or the action's own), of this action's bindings.</summary>
        internal List<int> BindingIndices()
        {
            if (m_ActionMap == null) return Enumerable.Range(0, m_SingletonActionBindings?.Length ?? 0).ToList();
            var all = m_ActionMap.m_Bindings ?? Array.Empty<InputBinding>();
            var list = new List<int>();
            for (int i = 0; i < all.Length; i++)
                if (OwnsBinding(all[i])) list.Add(i);
            return list;
        }

        internal ref InputBinding BindingAt(int storageIndex)
        {
            if (m_ActionMap != null) return ref m_ActionMap.m_Bindings[storageIndex];
            return ref m_SingletonActionBindings[storageIndex];
        }

        /// <summary>A binding by its index in <see cref="bindings"/>, writable.</summary>
        internal ref InputBinding Binding(int bindingIndex)
        {
            var indices = BindingIndices();
            if (bindingIndex < 0 || bindingIndex >= indices.Count)
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{this}' with {indices.Count} bindings");
            return ref BindingAt(indices[bindingIndex]);
        }

        internal void AddBindingData(InputBinding binding)
        {
            if (m_ActionMap != null)
            {
                if (string.IsNullOrEmpty(binding.action)) binding.action = m_Name;
                var list = (m_ActionMap.m_Bindings ?? Array.Empty<InputBinding>()).ToList();
                int last = list.FindLastIndex(b => OwnsBinding(b));
                list.Insert(last < 0 ? list.Count : last + 1, binding);
                m_ActionMap.m_Bindings = list.ToArray();
            }
            else
            {
                m_SingletonActionBindings = (m_SingletonActionBindings ?? Array.Empty<InputBinding>()).Append(binding).ToArray();
            }
            InputRuntime.BindingsChanged();
        }

        /// <summary>The control a host press drives: the first one of a connected device, else the first one at all.</summary>
        internal InputControl PickControl()
        {
            var list = controls;
            var last = InputRuntime.s_LastDevice;
            return (last != null && last.added ? list.FirstOrDefault(c => c.device == last) : null)
                ?? list.FirstOrDefault(c => c.device != null && c.device.added) ?? list.FirstOrDefault();
        }

        // ---------------- values and phases ----------------

        internal const float ButtonPressPoint = 0.5f;
        static int Stamp => Time.frameCount + 1;

        object Zero
        {
            get
            {
                if (m_Type == InputActionType.Button) return 0f;
                switch ((m_ExpectedControlType ?? "").ToLowerInvariant())
                {
                    case "vector2":
                    case "stick":
                    case "dpad":
                    case "delta":
                        return Vector2.zero;
                    case "vector3":
                        return Vector3.zero;
                    default:
                        return 0f;
                }
            }
        }

        internal bool IsVector2 => Zero is Vector2;

        internal static float Magnitude(object v) => v switch
        {
            float f => Math.Abs(f),
            double d => (float)Math.Abs(d),
            Vector2 v2 => v2.magnitude,
            Vector3 v3 => v3.magnitude,
            bool b => b ? 1f : 0f,
            _ => 0f,
        };

        internal static bool IsZero(object v) => Magnitude(v) <= 0f;

        /// <summary>
        /// A mismatched type is converted (or gives default) in this stub, unlike Unity, where
        /// ReadValue with a type the control does not produce throws InvalidOperationException.
        /// </summary>
        internal static TValue Convert<TValue>(object v) where TValue : struct
        {
            if (v is TValue t) return t;
            if (v == null) return default;
            object r = null;
            if (typeof(TValue) == typeof(float)) r = Magnitude(v) * (v is float f && f < 0 ? -1 : 1);
            else if (typeof(TValue) == typeof(double)) r = (double)Magnitude(v);
            else if (typeof(TValue) == typeof(bool)) r = Magnitude(v) >= ButtonPressPoint;
            else if (typeof(TValue) == typeof(Vector2) && v is Vector3 v3) r = new Vector2(v3.x, v3.y);
            else if (typeof(TValue) == typeof(Vector3) && v is Vector2 v2) r = new Vector3(v2.x, v2.y, 0f);
            return r is TValue result ? result : default;
        }

        /// <summary>The host pressed a control of this action: the value it produces (1, or the direction of a composite's part).</summary>
        internal object PressValue(InputControl control)
        {
            if (!IsVector2) return 1f;
            string part = null;
            foreach (var b in bindings)
                if (b.isPartOfComposite && control != null && InputControlPath.Matches(b.effectivePath, control)) { part = b.name; break; }
            switch ((part ?? control?.name ?? "").ToLowerInvariant())
            {
                case "up": return Vector2.up;
                case "down": return Vector2.down;
                case "left": return Vector2.left;
                case "right": return Vector2.right;
                default: return Vector2.zero;
            }
        }

        /// <summary>The action's value changes (a host press, release or move): the phase moves and the callbacks fire as the
        /// action type asks (Button: started+performed on press, canceled on release; Value: started+performed leaving zero,
        /// performed on each change, canceled back at zero; PassThrough: performed on every change).</summary>
        internal void ChangeValue(object value, InputControl control)
        {
            if (!m_Enabled) return;
            object old = m_Value ?? Zero;
            if (Equals(old, value)) return;
            m_Value = value;
            if (control != null) m_ActiveControl = control;
            bool wasDown = Magnitude(old) >= ButtonPressPoint, isDown = Magnitude(value) >= ButtonPressPoint;
            bool wasZero = IsZero(old), isZero = IsZero(value);
            if (!wasDown && isDown) m_PressStamp = Stamp;
            if (wasDown && !isDown) m_ReleaseStamp = Stamp;
            // Phases here follow the action type alone, and the stored interactions are never
            // consulted, unlike Unity, where interactions such as Hold or Tap decide when started,
            // performed and canceled fire.
            switch (m_Type)
            {
                case InputActionType.PassThrough:
                    Perform();
                    if (isZero) EndPhase();
                    break;
                case InputActionType.Button:
                    // A Button fires started together with performed only once the press point is
                    // crossed, unlike Unity, where started fires as soon as the control leaves its
                    // default value (so an analog trigger starts before it performs).
                    if (!wasDown && isDown)
                    {
                        Start();
                        Perform();
                    }
                    else if (wasDown && !isDown)
                    {
                        Fire(InputActionPhase.Canceled, canceled);
                        EndPhase();
                    }
                    break;
                default:
                    if (wasZero && !isZero) Start();
                    if (!isZero) Perform();
                    else
                    {
                        Fire(InputActionPhase.Canceled, canceled);
                        EndPhase();
                    }
                    break;
            }
        }

        internal object CurrentValue => m_Value ?? Zero;

        void Start()
        {
            m_StartTime = Time.realtimeSinceStartupAsDouble;
            Fire(InputActionPhase.Started, started);
        }

        void Perform()
        {
            if (!m_Enabled) return;
            m_PerformedStamp = Stamp;
            Fire(InputActionPhase.Performed, performed);
        }

        void EndPhase()
        {
            if (!m_Enabled) return;
            m_Phase = InputActionPhase.Waiting;
            m_ActiveControl = null;
        }

        void Fire(InputActionPhase phase, Action<CallbackContext> handlers)
        {
            if (phase != InputActionPhase.Canceled && !m_Enabled) return;
            m_Phase = phase;
            var ctx = new CallbackContext
            {
                m_Action = this,
                m_Phase = phase,
                m_Value = m_Value ?? Zero,
                m_Control = m_ActiveControl,
                m_Time = Time.realtimeSinceStartupAsDouble,
                m_StartTime = m_StartTime,
            };
            if (phase == InputActionPhase.Canceled) ctx.m_Value = Zero;
            if (handlers != null)
                foreach (Action<CallbackContext> h in handlers.GetInvocationList())
                {
                    try { h(ctx); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            m_ActionMap?.RaiseTriggered(ctx);
        }

        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputActionPhase m_Phase;
            internal object m_Value;
            internal InputControl m_Control;
            internal double m_Time, m_StartTime;

            public InputAction action => m_Action;
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public InputControl control => m_Control;
            /// <summary>
            /// Always null in this stub, unlike Unity, which gives the interaction that drove the
            /// callback when the action or binding has interactions.
            /// </summary>
            public IInputInteraction interaction => null;
            public double time => m_Time;
            public double startTime => m_StartTime;
            public double duration => m_Time - m_StartTime;
            public Type valueType => m_Value?.GetType();
            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
            public bool ReadValueAsButton() => Magnitude(m_Value) >= ButtonPressPoint;
            public object ReadValueAsObject() => m_Value;
            public override string ToString() => $"{{ action={m_Action} phase={m_Phase} time={m_Time} control={m_Control} value={m_Value} duration={duration} }}";
        }
    }

    [Serializable]
    public sealed class InputActionMap : IInputActionCollection2, IDisposable
    {
        [SerializeField] string m_Name;
        [SerializeField] internal string m_Id;
        [SerializeField] internal InputAction[] m_Actions;
        [SerializeField] internal InputBinding[] m_Bindings;

        internal InputActionAsset m_Asset;

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputActionMap(string name = null)
        {
            m_Name = name;
            m_Id = Guid.NewGuid().ToString();
            m_Actions = Array.Empty<InputAction>();
            m_Bindings = Array.Empty<InputBinding>();
        }

        public string name => m_Name;
        public Guid id => Guid.TryParse(m_Id, out var g) ? g : default;
        public InputActionAsset asset => m_Asset;

        internal InputAction[] Actions
        {
            get
            {
                m_Actions ??= Array.Empty<InputAction>();
                foreach (var a in m_Actions) a.m_ActionMap = this;
                return m_Actions;
            }
        }

        public ReadOnlyArray<InputAction> actions => Actions;
        public ReadOnlyArray<InputBinding> bindings => (m_Bindings ?? Array.Empty<InputBinding>()).ToArray();
        IEnumerable<InputBinding> IInputActionCollection2.bindings => bindings;
        public ReadOnlyArray<InputControlScheme> controlSchemes => m_Asset != null ? m_Asset.controlSchemes : default;
        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                InputRuntime.BindingsChanged();
            }
        }

        InputBinding? m_BindingMask;
        /// <summary>
        /// The devices set here are stored but never used when resolving controls, unlike Unity,
        /// where they limit the bindings to those devices.
        /// </summary>
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public bool enabled => Actions.Any(a => a.enabled);

        public void Enable()
        {
            foreach (var a in Actions) a.Enable();
        }

        public void Disable()
        {
            foreach (var a in Actions) a.Disable();
        }

        public void Dispose() => Disable();

        public bool Contains(InputAction action) => action != null && action.m_ActionMap == this && Actions.Contains(action);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            string n = actionNameOrId;
            int slash = n.IndexOf('/');
            if (slash >= 0)
            {
                if (!string.Equals(n.Substring(0, slash), m_Name, StringComparison.OrdinalIgnoreCase)) n = null;
                else n = n.Substring(slash + 1);
            }
            InputAction found = null;
            if (n != null)
            {
                found = Actions.FirstOrDefault(a => string.Equals(a.name, n, StringComparison.OrdinalIgnoreCase));
                if (found == null && Guid.TryParse(n, out var g)) found = Actions.FirstOrDefault(a => a.id == g);
            }
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }

        public InputAction FindAction(Guid id) => Actions.FirstOrDefault(a => a.id == id);

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (var a in Actions)
            {
                int i = a.bindings.IndexOf(b => mask.Matches(b));
                if (i >= 0)
                {
                    action = a;
                    return i;
                }
            }
            action = null;
            return -1;
        }

        public IEnumerator<InputAction> GetEnumerator() => ((IEnumerable<InputAction>)Actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void RaiseTriggered(InputAction.CallbackContext ctx)
        {
            var handlers = actionTriggered;
            if (handlers == null) return;
            foreach (Action<InputAction.CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public override string ToString() => m_Asset != null ? $"{m_Asset.name}:{m_Name}" : m_Name ?? "<Unnamed Action Map>";
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        public const string Extension = "inputactions";

        [SerializeField] internal InputActionMap[] m_ActionMaps;
        [SerializeField] internal InputControlScheme[] m_ControlSchemes;

        internal InputActionMap[] Maps
        {
            get
            {
                m_ActionMaps ??= Array.Empty<InputActionMap>();
                foreach (var m in m_ActionMaps) m.m_Asset = this;
                return m_ActionMaps;
            }
        }

        public ReadOnlyArray<InputActionMap> actionMaps => Maps;
        public ReadOnlyArray<InputControlScheme> controlSchemes => m_ControlSchemes ?? Array.Empty<InputControlScheme>();
        public IEnumerable<InputBinding> bindings => Maps.SelectMany(m => m.bindings);
        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                InputRuntime.BindingsChanged();
            }
        }

        InputBinding? m_BindingMask;
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public bool enabled => Maps.Any(m => m.enabled);

        /// <summary>Reads an asset from the Input System's .inputactions JSON.</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentNullException(nameof(json));
            Disable();
            var root = JObject.Parse(json);
            name = (string)root["name"] ?? "";
            var maps = new List<InputActionMap>();
            foreach (JObject m in root["maps"] as JArray ?? new JArray())
            {
                var map = new InputActionMap((string)m["name"]);
                if (m["id"] != null) map.m_Id = (string)m["id"];
                var actions = new List<InputAction>();
                foreach (JObject a in m["actions"] as JArray ?? new JArray())
                {
                    Enum.TryParse((string)a["type"] ?? "Value", true, out InputActionType type);
                    actions.Add(InputAction.FromData((string)a["name"], type, (string)a["id"], (string)a["expectedControlType"],
                        (string)a["processors"], (string)a["interactions"], (bool?)a["initialStateCheck"] ?? false));
                }
                var bindings = new List<InputBinding>();
                foreach (JObject b in m["bindings"] as JArray ?? new JArray())
                {
                    var binding = new InputBinding((string)b["path"] ?? "", (string)b["action"], (string)b["groups"], (string)b["processors"],
                        (string)b["interactions"], (string)b["name"])
                    {
                        isComposite = (bool?)b["isComposite"] ?? false,
                        isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false,
                    };
                    binding.idString = (string)b["id"] ?? Guid.NewGuid().ToString();
                    bindings.Add(binding);
                }
                map.m_Actions = actions.ToArray();
                map.m_Bindings = bindings.ToArray();
                maps.Add(map);
            }
            m_ActionMaps = maps.ToArray();
            var schemes = new List<InputControlScheme>();
            foreach (JObject s in root["controlSchemes"] as JArray ?? new JArray())
            {
                var reqs = (s["devices"] as JArray ?? new JArray()).OfType<JObject>().Select(d => new InputControlScheme.DeviceRequirement
                {
                    controlPath = (string)d["devicePath"],
                    isOptional = (bool?)d["isOptional"] ?? false,
                    isOR = (bool?)d["isOR"] ?? false,
                });
                schemes.Add(new InputControlScheme((string)s["name"], reqs, (string)s["bindingGroup"]));
            }
            m_ControlSchemes = schemes.ToArray();
            InputRuntime.BindingsChanged();
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null) throw new ArgumentNullException(nameof(nameOrId));
            var map = Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && Guid.TryParse(nameOrId, out var g)) map = FindActionMap(g);
            if (map == null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            return map;
        }

        public InputActionMap FindActionMap(Guid id) => Maps.FirstOrDefault(m => m.id == id);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            if (found == null)
                foreach (var m in Maps)
                    if ((found = m.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }

        public InputAction FindAction(Guid guid) => Maps.Select(m => m.FindAction(guid)).FirstOrDefault(a => a != null);

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (var m in Maps)
            {
                int i = m.FindBinding(mask, out action);
                if (i >= 0) return i;
            }
            action = null;
            return -1;
        }

        public int FindControlSchemeIndex(string name) =>
            controlSchemes.IndexOf(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));

        public InputControlScheme? FindControlScheme(string name)
        {
            int i = FindControlSchemeIndex(name);
            return i < 0 ? (InputControlScheme?)null : controlSchemes[i];
        }

        public bool Contains(InputAction action) => action?.actionMap != null && action.actionMap.asset == this;

        public IEnumerator<InputAction> GetEnumerator() => Maps.SelectMany(m => m.Actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Enable()
        {
            foreach (var m in Maps) m.Enable();
        }

        public void Disable()
        {
            foreach (var m in Maps) m.Disable();
        }

        void OnDestroy() => Disable();
    }

    public class InputActionReference : ScriptableObject
    {
        [SerializeField] internal InputActionAsset m_Asset;
        [SerializeField] internal string m_ActionId;
        InputAction m_Action;

        public InputActionAsset asset => m_Asset;

        public InputAction action
        {
            get
            {
                if (m_Action == null && m_Asset != null && !string.IsNullOrEmpty(m_ActionId)) m_Action = m_Asset.FindAction(m_ActionId);
                return m_Action;
            }
        }

        public void Set(InputAction action)
        {
            // An action outside any asset is accepted here and leaves the asset null, unlike
            // Unity, which throws InvalidOperationException when the action does not belong to an
            // InputActionAsset.
            m_Action = action;
            m_Asset = action?.actionMap?.asset;
            m_ActionId = action?.id.ToString();
            name = action == null ? "" : action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name;
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            if (asset == null) throw new ArgumentNullException(nameof(asset));
            var map = asset.FindActionMap(mapName, true);
            Set(map.FindAction(actionName, true));
        }

        public static InputActionReference Create(InputAction action)
        {
            if (action == null) return null;
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public InputAction ToInputAction() => action;

        public static implicit operator InputAction(InputActionReference reference) => reference?.action;

        public override string ToString() => m_Asset != null ? $"{m_Asset.name}:{name}" : name;
    }

    public static class InputActionSetupExtensions
    {
        public struct BindingSyntax
        {
            readonly InputAction m_Action;
            readonly int m_BindingIndex;

            internal BindingSyntax(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_BindingIndex = bindingIndex;
            }

            public bool valid => m_Action != null && m_BindingIndex >= 0 && m_BindingIndex < m_Action.bindings.Count;
            public int bindingIndex => m_BindingIndex;
            public InputBinding binding => m_Action.bindings[m_BindingIndex];

            public BindingSyntax WithGroup(string group)
            {
                ref var b = ref m_Action.Binding(m_BindingIndex);
                b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + InputBinding.Separator + group;
                return this;
            }

            public BindingSyntax WithName(string name)
            {
                m_Action.Binding(m_BindingIndex).name = name;
                return this;
            }
        }

        public struct CompositeSyntax
        {
            readonly InputAction m_Action;
            readonly int m_BindingIndex;

            internal CompositeSyntax(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_BindingIndex = bindingIndex;
            }

            public int bindingIndex => m_BindingIndex;

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                m_Action.AddBindingData(new InputBinding(binding, null, groups, processors, null, name) { isPartOfComposite = true, id = Guid.NewGuid() });
                return this;
            }
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            if (map == null) throw new ArgumentNullException(nameof(map));
            // There is no check that the map is disabled, unlike Unity, which throws
            // InvalidOperationException when an action is added to an enabled map.
            if (map.FindAction(name) != null) throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            var action = InputAction.FromData(name, type, null, expectedControlType, processors, interactions, false);
            map.m_Actions = map.Actions.Append(action).ToArray();
            action.m_ActionMap = map;
            if (!string.IsNullOrEmpty(binding)) action.AddBinding(binding, groups: groups);
            return action;
        }

        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset == null) throw new ArgumentNullException(nameof(asset));
            var map = new InputActionMap(name);
            asset.m_ActionMaps = asset.Maps.Append(map).ToArray();
            map.m_Asset = asset;
            return map;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            action.AddBindingData(new InputBinding(path, null, groups, processors, interactions) { id = Guid.NewGuid() });
            return new BindingSyntax(action, action.bindings.Count - 1);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            int slash = composite.IndexOf('(');
            string name = slash >= 0 ? composite.Substring(0, slash) : composite;
            action.AddBindingData(new InputBinding(composite, null, null, processors, interactions, name) { isComposite = true, id = Guid.NewGuid() });
            return new CompositeSyntax(action, action.bindings.Count - 1);
        }
    }
}
