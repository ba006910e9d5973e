// Stand-in for the Input System's devices and its static InputSystem class: a Keyboard and a Mouse are connected, a Gamepad only
// once added (AddDevice); onDeviceChange, onAnyButtonPress; Gamepad keeps the rumble values it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset
    }

    public class InputDevice : InputControl
    {
        internal int m_DeviceId;
        internal bool m_Added;

        public InputDevice()
        {
            m_Device = this;
            m_Name = Layouts().First();
        }

        public int deviceId => m_DeviceId;
        public bool added => m_Added;
        /// <summary>
        /// In this stub, enabled simply follows added, whereas the Input System can disable an
        /// added device on its own. canRunInBackground is fixed at false here rather than read from
        /// the device.
        /// </summary>
        public bool enabled => m_Added;
        public bool canRunInBackground => false;
        public ReadOnlyArray<InputControl> allControls => Descendants().ToArray();
        public override Type valueType => typeof(byte[]);
        public override object ReadValueAsObject() => null;

        public virtual void MakeCurrent() { }
        internal virtual void OnRemoved() { }
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen,
        ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, OEM1, OEM2, OEM3, OEM4, OEM5
    }

    public class Keyboard : InputDevice
    {
        static Keyboard s_Current;
        readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current
        {
            get
            {
                InputRuntime.Touch();
                return s_Current;
            }
        }

        public AnyKeyControl anyKey { get; }
        public KeyControl this[Key key] => m_Keys[key];
        public ReadOnlyArray<KeyControl> allKeys => m_Keys.Values.ToArray();
        public KeyControl spaceKey => m_Keys[Key.Space];
        public KeyControl enterKey => m_Keys[Key.Enter];
        public KeyControl escapeKey => m_Keys[Key.Escape];

        public Keyboard()
        {
            anyKey = Add(new AnyKeyControl(), "anyKey", "Any Key");
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None) continue;
                string s = k.ToString();
                string name = s.StartsWith("Digit") ? s.Substring(5) : s.StartsWith("OEM") ? s.ToLowerInvariant() : char.ToLowerInvariant(s[0]) + s.Substring(1);
                string display = s.StartsWith("Digit") ? s.Substring(5) : Words(s);
                var usages = k == Key.Enter ? new[] { "Submit" } : k == Key.Escape ? new[] { "Back", "Cancel" } : Array.Empty<string>();
                m_Keys[k] = Add(new KeyControl { keyCode = k }, name, display, usages);
            }
        }

        public override void MakeCurrent() => s_Current = this;
        internal override void OnRemoved() { if (s_Current == this) s_Current = null; }
    }

    public class Pointer : InputDevice
    {
        static Pointer s_Current;

        public static Pointer current
        {
            get
            {
                InputRuntime.Touch();
                return s_Current;
            }
        }

        public Vector2Control position { get; }
        public DeltaControl delta { get; }
        public ButtonControl press { get; }

        public Pointer()
        {
            position = Add(new Vector2Control(), "position");
            delta = Add(new DeltaControl(), "delta");
            press = Add(new ButtonControl(), "press");
        }

        public override void MakeCurrent() => s_Current = this;
        internal override void OnRemoved() { if (s_Current == this) s_Current = null; }
    }

    public class Mouse : Pointer
    {
        static Mouse s_Current;

        public static new Mouse current
        {
            get
            {
                InputRuntime.Touch();
                return s_Current;
            }
        }

        public DeltaControl scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl backButton { get; }
        public ButtonControl forwardButton { get; }

        public Mouse()
        {
            scroll = Add(new DeltaControl(), "scroll");
            leftButton = Add(new ButtonControl(), "leftButton", null, "PrimaryAction");
            rightButton = Add(new ButtonControl(), "rightButton", null, "SecondaryAction");
            middleButton = Add(new ButtonControl(), "middleButton");
            forwardButton = Add(new ButtonControl(), "forwardButton");
            backButton = Add(new ButtonControl(), "backButton");
        }

        public void WarpCursorPosition(Vector2 position) => this.position.Set(position);

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            s_Current = this;
        }

        internal override void OnRemoved()
        {
            base.OnRemoved();
            if (s_Current == this) s_Current = null;
        }
    }

    public class Gamepad : InputDevice
    {
        static Gamepad s_Current;
        internal static readonly List<Gamepad> s_All = new List<Gamepad>();

        internal float m_LowFrequency, m_HighFrequency;
        internal bool m_HapticsPaused;

        public static Gamepad current
        {
            get
            {
                InputRuntime.Touch();
                return s_Current;
            }
        }

        public static ReadOnlyArray<Gamepad> all => s_All.ToArray();

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public DpadControl dpad { get; }

        public Gamepad()
        {
            buttonSouth = Add(new ButtonControl(), "buttonSouth", null, "PrimaryAction", "Submit");
            buttonEast = Add(new ButtonControl(), "buttonEast", null, "Back", "Cancel");
            buttonWest = Add(new ButtonControl(), "buttonWest");
            buttonNorth = Add(new ButtonControl(), "buttonNorth");
            leftShoulder = Add(new ButtonControl(), "leftShoulder");
            rightShoulder = Add(new ButtonControl(), "rightShoulder");
            leftTrigger = Add(new ButtonControl(), "leftTrigger");
            rightTrigger = Add(new ButtonControl(), "rightTrigger");
            startButton = Add(new ButtonControl(), "start", null, "Menu");
            selectButton = Add(new ButtonControl(), "select");
            leftStickButton = Add(new ButtonControl(), "leftStickPress");
            rightStickButton = Add(new ButtonControl(), "rightStickPress");
            leftStick = Add(new StickControl(), "leftStick", null, "Primary2DMotion");
            rightStick = Add(new StickControl(), "rightStick", null, "Secondary2DMotion");
            dpad = Add(new DpadControl(), "dpad", "D-Pad");
        }

        /// <summary>
        /// The stub only stores the speeds so they can be read back. The Input System sends them to
        /// the device as a rumble command.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            m_LowFrequency = lowFrequency;
            m_HighFrequency = highFrequency;
            m_HapticsPaused = false;
        }

        public void PauseHaptics() => m_HapticsPaused = true;
        public void ResumeHaptics() => m_HapticsPaused = false;

        public void ResetHaptics()
        {
            m_LowFrequency = m_HighFrequency = 0f;
            m_HapticsPaused = false;
        }

        public override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            s_All.Remove(this);
            // When the current gamepad is removed, this stub falls back to the most recently added
            // gamepad still present. The Input System leaves Gamepad.current null in that case.
            if (s_Current == this) s_Current = s_All.LastOrDefault();
        }
    }

    public static class InputSystem
    {
        public static ReadOnlyArray<InputDevice> devices => InputRuntime.Devices.ToArray();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /// <summary>Reports the control of every button press the host makes.</summary>
        public static IObservable<InputControl> onAnyButtonPress => InputRuntime.AnyButtonPress;

        internal static void ClearDeviceChangeListeners() => onDeviceChange = null;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            var device = (TDevice)Activator.CreateInstance(typeof(TDevice));
            if (!string.IsNullOrEmpty(name)) device.m_Name = name;
            AddDevice(device);
            return device;
        }

        public static InputDevice AddDevice(string layout, string name = null, string variants = null)
        {
            // variants is ignored here, unlike the Input System, which uses it to pick a layout
            // variant.
            var device = InputRuntime.CreateDevice(layout);
            if (!string.IsNullOrEmpty(name)) device.m_Name = name;
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            if (device.m_Added) return;
            InputRuntime.AddDevice(device);
            if (device is Gamepad g) Gamepad.s_All.Add(g);
            device.MakeCurrent();
            InputRuntime.BindingsChanged();
            Notify(device, InputDeviceChange.Added);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null || !device.m_Added) return;
            InputRuntime.RemoveDevice(device);
            device.OnRemoved();
            InputRuntime.BindingsChanged();
            Notify(device, InputDeviceChange.Removed);
        }

        public static TDevice GetDevice<TDevice>() where TDevice : InputDevice => InputRuntime.Devices.OfType<TDevice>().LastOrDefault();

        public static InputDevice GetDevice(string nameOrLayout) =>
            InputRuntime.Devices.FirstOrDefault(d => string.Equals(d.name, nameOrLayout, StringComparison.OrdinalIgnoreCase))
            ?? InputRuntime.Devices.FirstOrDefault(d => d.Layouts().Any(l => string.Equals(l, nameOrLayout, StringComparison.OrdinalIgnoreCase)));

        public static InputDevice GetDeviceById(int deviceId) => InputRuntime.Devices.FirstOrDefault(d => d.deviceId == deviceId);

        static void Notify(InputDevice device, InputDeviceChange change)
        {
            var handlers = onDeviceChange;
            if (handlers == null) return;
            foreach (Action<InputDevice, InputDeviceChange> h in handlers.GetInvocationList())
            {
                try { h(device, change); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad { }
}
