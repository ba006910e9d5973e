// Stand-in for the Input System's controls (InputControl, .Controls, InputControlPath): named controls under a device, buttons
// down for the one frame a host press lasts, and control paths ("<Keyboard>/k", "/*/<button>", "*/{Submit}") matched against them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal string m_Name;
        internal string m_DisplayName;
        internal string m_Layout;
        internal InputDevice m_Device;
        internal InputControl m_Parent;
        internal readonly List<InputControl> m_Children = new List<InputControl>();
        internal string[] m_Usages = Array.Empty<string>();

        public string name => m_Name;
        public string displayName => m_DisplayName ?? m_Name;
        public string shortDisplayName => displayName;
        public string path => m_Parent == null ? "/" + m_Name : m_Parent.path + "/" + m_Name;
        public string layout => m_Layout ?? Layouts().First();
        public InputDevice device => m_Device;
        public InputControl parent => m_Parent;
        public ReadOnlyArray<InputControl> children => m_Children.ToArray();
        /// <summary>
        /// Always false in this stub, unlike the Input System, where a control's layout can mark it
        /// noisy or synthetic.
        /// </summary>
        public bool noisy => false;
        public bool synthetic => false;
        public abstract Type valueType { get; }

        public InputControl this[string path] => InputControlPath.TryFindControl(this, path) ?? throw new KeyNotFoundException($"Cannot find control '{path}' as child of '{this}'");

        public abstract object ReadValueAsObject();

        /// <summary>How far the control is actuated (0..1); -1 where the control has no magnitude (devices).</summary>
        public virtual float EvaluateMagnitude() => -1f;

        public override string ToString() => $"{layout}:{path}";

        internal T Add<T>(T child, string name, string displayName = null, params string[] usages) where T : InputControl
        {
            child.m_Name = name;
            child.m_DisplayName = displayName ?? Words(name);
            child.m_Parent = this;
            child.m_Usages = usages;
            child.SetDevice(m_Device);
            m_Children.Add(child);
            return child;
        }

        void SetDevice(InputDevice device)
        {
            m_Device = device;
            foreach (var c in m_Children) c.SetDevice(device);
        }

        internal IEnumerable<InputControl> Descendants()
        {
            foreach (var c in m_Children)
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        /// <summary>The layout names this control answers to in a path: its own and its base layouts (Key is a Button…).</summary>
        internal IEnumerable<string> Layouts()
        {
            if (m_Layout != null) yield return m_Layout;
            for (Type t = GetType(); t != null && t != typeof(InputControl) && !t.IsGenericType; t = t.BaseType)
                yield return t.Name.EndsWith("Control") && t.Name != "InputControl" ? t.Name.Substring(0, t.Name.Length - 7) : t.Name;
        }

        internal static string Words(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            var s = Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", " $1");
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public override Type valueType => typeof(TValue);
        public abstract TValue ReadValue();
        public TValue value => ReadValue();
        public TValue ReadDefaultValue() => default;
        public override object ReadValueAsObject() => ReadValue();
    }

    public static class InputControlExtensions
    {
        public static bool IsPressed(this InputControl control, float buttonPressPoint = 0)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            if (control is ButtonControl b) return b.isPressed;
            if (control is InputDevice d) return d.Descendants().OfType<ButtonControl>().Any(c => c.isPressed);
            return control.EvaluateMagnitude() >= (buttonPressPoint > 0 ? buttonPressPoint : ButtonControl.s_DefaultPressPoint);
        }

        public static bool IsActuated(this InputControl control, float threshold = 0)
        {
            float m = control.EvaluateMagnitude();
            if (m < 0) return control.IsPressed();
            return threshold <= 0 ? m > 0 : m >= threshold;
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions { None = 0, OmitDevice = 2, UseShortNames = 4 }

        internal sealed class Segment
        {
            internal string Layout, Usage, Name, Display;
            internal bool IsPattern => Name == null && Display == null || Name != null && Name.Contains('*');

            internal bool Matches(InputControl c)
            {
                if (Layout != null && !c.Layouts().Any(l => string.Equals(l, Layout, StringComparison.OrdinalIgnoreCase))) return false;
                if (Usage != null && !c.m_Usages.Any(u => string.Equals(u, Usage, StringComparison.OrdinalIgnoreCase))) return false;
                if (Display != null && !string.Equals(c.displayName, Display, StringComparison.OrdinalIgnoreCase)) return false;
                if (Name == null || Name == "*") return true;
                if (!Name.Contains('*')) return string.Equals(c.name, Name, StringComparison.OrdinalIgnoreCase);
                return Regex.IsMatch(c.name, "^" + Regex.Escape(Name).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            }
        }

        internal static List<Segment> Parse(string path)
        {
            var result = new List<Segment>();
            if (string.IsNullOrEmpty(path)) return result;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var seg = new Segment();
                var m = Regex.Match(part, @"^(?:<(?<layout>[^>]*)>)?(?:\{(?<usage>[^}]*)\})?(?:#\((?<display>[^)]*)\))?(?<name>.*)$");
                if (m.Groups["layout"].Success) seg.Layout = m.Groups["layout"].Value;
                if (m.Groups["usage"].Success) seg.Usage = m.Groups["usage"].Value;
                if (m.Groups["display"].Success) seg.Display = m.Groups["display"].Value;
                if (m.Groups["name"].Value.Length > 0) seg.Name = m.Groups["name"].Value;
                result.Add(seg);
            }
            return result;
        }

        static List<InputControl> Chain(InputControl control)
        {
            var chain = new List<InputControl>();
            for (var c = control; c != null; c = c.m_Parent) chain.Insert(0, c);
            return chain;
        }

        public static bool Matches(string expected, InputControl control)
        {
            if (control == null || string.IsNullOrEmpty(expected)) return false;
            var segs = Parse(expected);
            var chain = Chain(control);
            if (segs.Count != chain.Count) return false;
            for (int i = 0; i < segs.Count; i++)
                if (!segs[i].Matches(chain[i])) return false;
            return true;
        }

        public static bool MatchesPrefix(string expected, InputControl control)
        {
            if (control == null || string.IsNullOrEmpty(expected)) return false;
            var segs = Parse(expected);
            var chain = Chain(control);
            if (segs.Count == 0 || segs.Count > chain.Count) return false;
            for (int i = 0; i < segs.Count; i++)
                if (!segs[i].Matches(chain[i])) return false;
            return true;
        }

        public static InputControl TryFindControl(InputControl control, string path, int indexInPath = 0)
        {
            var segs = Parse(path).Skip(indexInPath).ToList();
            IEnumerable<InputControl> level = new[] { control };
            foreach (var seg in segs)
                level = level.SelectMany(c => c.m_Children).Where(seg.Matches).ToList();
            return level.FirstOrDefault();
        }

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path)) return "";
            var segs = Parse(path);
            if (segs.Count == 0) return "";
            var resolved = control ?? (InputRuntime.IsPattern(segs) ? null : InputRuntime.Resolve(path).FirstOrDefault());
            string controlPart = resolved != null && resolved != resolved.device ? resolved.displayName
                : string.Join("/", segs.Skip(1).Select(s => s.Display ?? InputControl.Words(s.Name ?? s.Usage ?? s.Layout ?? "")));
            string devicePart = segs[0].Layout ?? segs[0].Name ?? segs[0].Usage ?? "";
            if (segs.Count == 1) return devicePart;
            if ((options & HumanReadableStringOptions.OmitDevice) != 0 || devicePart == "*") return controlPart;
            return $"{controlPart} [{devicePart}]";
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_Value;
        public override float ReadValue() => m_Value;
        public override float EvaluateMagnitude() => Math.Abs(ReadValue());
    }

    public class ButtonControl : AxisControl
    {
        internal const float s_DefaultPressPoint = 0.5f;
        internal int m_PressStamp;

        public float pressPoint = -1f;
        public float pressPointOrDefault => pressPoint > 0 ? pressPoint : s_DefaultPressPoint;

        /// <summary>A host press holds the button down during the frame it is delivered in; it is up again in the next one.</summary>
        public bool isPressed => m_PressStamp != 0 && m_PressStamp == Time.frameCount + 1;
        /// <summary>
        /// A press in frame 10 stores the stamp 11. isPressed and wasPressedThisFrame then hold
        /// only while frameCount is 10, and wasReleasedThisFrame holds only in frame 11. isPressed
        /// here ignores pressPoint and m_Value, unlike the Input System, which compares the
        /// button's value with pressPointOrDefault.
        /// </summary>
        public bool wasPressedThisFrame => isPressed;
        public bool wasReleasedThisFrame => m_PressStamp != 0 && m_PressStamp == Time.frameCount;
        public override float ReadValue() => isPressed ? 1f : m_Value;

        internal void Press()
        {
            m_PressStamp = Time.frameCount + 1;
            if (device is Keyboard k && this != k.anyKey) k.anyKey.Press();
        }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class AnyKeyControl : ButtonControl { }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; }
        public AxisControl y { get; }

        public Vector2Control()
        {
            x = Add(new AxisControl(), "x", "X");
            y = Add(new AxisControl(), "y", "Y");
        }

        public override Vector2 ReadValue() => new Vector2(x.ReadValue(), y.ReadValue());
        public override float EvaluateMagnitude() => ReadValue().magnitude;
        internal void Set(Vector2 v)
        {
            x.m_Value = v.x;
            y.m_Value = v.y;
        }
    }

    public class DeltaControl : Vector2Control { }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public StickControl()
        {
            up = Add(new ButtonControl(), "up");
            down = Add(new ButtonControl(), "down");
            left = Add(new ButtonControl(), "left");
            right = Add(new ButtonControl(), "right");
        }
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public DpadControl()
        {
            up = Add(new ButtonControl(), "up");
            down = Add(new ButtonControl(), "down");
            left = Add(new ButtonControl(), "left");
            right = Add(new ButtonControl(), "right");
        }
    }
}
