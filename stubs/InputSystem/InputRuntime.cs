// Stand-in for the Input System's update: connected devices, enabled actions, and the host's input (presses, the held move value,
// rebinding choices) queued between frames and delivered at the start of the next frame, before scripts' Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;

namespace UnityEngine.InputSystem
{
    [StandIn.System]
    internal static class InputRuntime
    {
        internal static readonly List<InputDevice> Devices = new List<InputDevice>();
        static readonly List<InputAction> s_Enabled = new List<InputAction>();
        static readonly List<Action> s_Queue = new List<Action>();
        static readonly List<InputAction> s_Held = new List<InputAction>();
        static readonly List<InputActionRebindingExtensions.RebindingOperation> s_Rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();
        static readonly List<IObserver<InputControl>> s_AnyButtonObservers = new List<IObserver<InputControl>>();
        static readonly Dictionary<string, InputDevice> s_Prototypes = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);
        static int s_NextDeviceId;
        internal static int s_BindingsVersion;
        internal static Vector2 s_Move;
        /// <summary>The device whose control was pressed last: a move or a press by action name comes from it, as the player's hand is there.</summary>
        internal static InputDevice s_LastDevice;

        static InputRuntime()
        {
            Runtime.s_BeginFrameSystems.Add(BeginFrame);
            Runtime.s_ResetHandlers.Add(Reset);
            ConnectDefaultDevices();
        }

        /// <summary>Runs the static constructor (the default devices, the frame hook) before anything reads input state.</summary>
        internal static void Touch() { }

        static void ConnectDefaultDevices()
        {
            InputSystem.AddDevice(new Keyboard());
            InputSystem.AddDevice(new Mouse());
        }

        internal static void Reset()
        {
            foreach (var a in s_Enabled.ToList()) a.ForceDisabled();
            s_Enabled.Clear();
            s_Queue.Clear();
            s_Held.Clear();
            s_Rebinds.Clear();
            s_AnyButtonObservers.Clear();
            s_Move = Vector2.zero;
            s_LastDevice = null;
            foreach (var d in Devices.ToList())
            {
                d.m_Added = false;
                d.OnRemoved();
            }
            Devices.Clear();
            s_Prototypes.Clear();
            InputSystem.ClearDeviceChangeListeners();
            ConnectDefaultDevices();
            BindingsChanged();
        }

        // ---------------- devices ----------------

        internal static void AddDevice(InputDevice device)
        {
            string baseName = device.m_Name;
            for (int n = 1; Devices.Any(d => string.Equals(d.m_Name, device.m_Name, StringComparison.OrdinalIgnoreCase)); n++)
                device.m_Name = baseName + n;
            device.m_DeviceId = ++s_NextDeviceId;
            device.m_Added = true;
            Devices.Add(device);
        }

        internal static void RemoveDevice(InputDevice device)
        {
            device.m_Added = false;
            Devices.Remove(device);
        }

        internal static void BindingsChanged() => s_BindingsVersion++;

        /// <summary>A device of a layout: the classes the stand-in knows, a Gamepad for the layouts of game controllers, else a
        /// plain device with that layout name.</summary>
        internal static InputDevice CreateDevice(string layout)
        {
            InputDevice device;
            string l = layout ?? "";
            if (l.Equals("Keyboard", StringComparison.OrdinalIgnoreCase)) device = new Keyboard();
            else if (l.Equals("Mouse", StringComparison.OrdinalIgnoreCase)) device = new Mouse();
            else if (l.Equals("Pointer", StringComparison.OrdinalIgnoreCase)) device = new Pointer();
            else if (l.IndexOf("DualShock", StringComparison.OrdinalIgnoreCase) >= 0 || l.IndexOf("DualSense", StringComparison.OrdinalIgnoreCase) >= 0)
                device = new DualShockGamepad();
            else if (new[] { "Gamepad", "Controller", "XInput", "Xbox", "Switch" }.Any(k => l.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0))
                device = new Gamepad();
            else device = new InputDevice();
            if (!device.Layouts().Contains(l, StringComparer.OrdinalIgnoreCase) && l.Length > 0)
            {
                device.m_Layout = l;
                device.m_Name = l;
            }
            return device;
        }

        /// <summary>A device that a binding path names but that is not connected: a detached one, so the binding still has its control.</summary>
        static InputDevice Prototype(string layout)
        {
            if (string.IsNullOrEmpty(layout) || layout == "*") return null;
            if (!s_Prototypes.TryGetValue(layout, out var device)) s_Prototypes[layout] = device = CreateDevice(layout);
            return device;
        }

        internal static bool IsPattern(List<InputControlPath.Segment> segs) =>
            segs.Count == 0 || segs[0].Name == "*" || segs[0].Name == null && segs[0].Layout == null || segs.Skip(1).Any(s => s.IsPattern);

        /// <summary>The controls a binding path names. A plain path gives one control, on a connected device when one matches (else on a
        /// detached device of that layout), made on the device if it does not have it; a wildcard path gives every matching control of
        /// the connected devices.</summary>
        internal static List<InputControl> Resolve(string path)
        {
            Touch();
            var result = new List<InputControl>();
            var segs = InputControlPath.Parse(path);
            if (segs.Count == 0) return result;
            if (IsPattern(segs))
            {
                foreach (var d in Devices)
                    foreach (var c in new InputControl[] { d }.Concat(d.Descendants()))
                        if (InputControlPath.Matches(path, c)) result.Add(c);
                return result;
            }
            InputControl control = Devices.FirstOrDefault(segs[0].Matches) ?? Prototype(segs[0].Layout ?? segs[0].Name);
            if (control == null) return result;
            foreach (var seg in segs.Skip(1))
            {
                var next = control.m_Children.FirstOrDefault(seg.Matches);
                if (next == null)
                {
                    if (seg.Name == null) return result;
                    next = control.Add(new ButtonControl(), seg.Name);
                }
                control = next;
            }
            result.Add(control);
            return result;
        }

        // ---------------- actions ----------------

        internal static void OnEnabled(InputAction action)
        {
            Touch();
            if (!s_Enabled.Contains(action)) s_Enabled.Add(action);
        }

        internal static void OnDisabled(InputAction action)
        {
            s_Enabled.Remove(action);
            s_Held.Remove(action);
        }

        internal static IEnumerable<InputAction> Enabled => s_Enabled;

        internal static void Enqueue(Action a)
        {
            Touch();
            s_Queue.Add(a);
        }

        /// <summary>The host's press, delivered: the chosen controls go down for this frame, the named actions are pressed, and so is
        /// every other enabled action bound to one of those controls (as a real key press reaches every action bound to the key).</summary>
        internal static void DeliverPress(List<InputAction> named, List<InputControl> extraControls)
        {
            var presses = new List<(InputAction action, InputControl control)>();
            var controls = new List<InputControl>(extraControls);
            foreach (var a in named)
            {
                if (!a.enabled) continue;
                var c = a.PickControl();
                presses.Add((a, c));
                if (c != null && !controls.Contains(c)) controls.Add(c);
            }
            foreach (var c in controls)
                foreach (var a in s_Enabled)
                    if (!presses.Any(p => p.action == a) && a.bindings.Any(b => !b.isComposite && InputControlPath.Matches(b.effectivePath, c)))
                        presses.Add((a, c));
            if (extraControls.Count > 0) s_LastDevice = extraControls[0].device;
            foreach (var c in controls.OfType<ButtonControl>()) c.Press();
            var first = controls.FirstOrDefault() ?? Keyboard.current?.anyKey;
            foreach (var (a, c) in presses)
            {
                if (!a.enabled) continue;
                a.ChangeValue(a.PressValue(c), c);
                if (!s_Held.Contains(a)) s_Held.Add(a);
            }
            foreach (var o in s_AnyButtonObservers.ToList())
            {
                try { o.OnNext(first); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static IObservable<InputControl> AnyButtonPress { get; } = new AnyButtonObservable();

        sealed class AnyButtonObservable : IObservable<InputControl>
        {
            public IDisposable Subscribe(IObserver<InputControl> observer)
            {
                Touch();
                s_AnyButtonObservers.Add(observer);
                return new Unsubscriber(observer);
            }
        }

        sealed class Unsubscriber : IDisposable
        {
            readonly IObserver<InputControl> m_Observer;
            public Unsubscriber(IObserver<InputControl> observer) { m_Observer = observer; }
            public void Dispose() => s_AnyButtonObservers.Remove(m_Observer);
        }

        internal static bool IsMoveAction(InputAction a) =>
            a.type != InputActionType.Button && a.IsVector2
            && (string.Equals(a.name, "Move", StringComparison.OrdinalIgnoreCase) || string.Equals(a.name, "Navigate", StringComparison.OrdinalIgnoreCase));

        // ---------------- rebinding ----------------

        internal static void StartRebinding(InputActionRebindingExtensions.RebindingOperation op)
        {
            Touch();
            if (!s_Rebinds.Contains(op)) s_Rebinds.Add(op);
        }

        internal static void EndRebinding(InputActionRebindingExtensions.RebindingOperation op) => s_Rebinds.Remove(op);

        internal static void DeliverBind(string controlPath)
        {
            var op = s_Rebinds.LastOrDefault(o => o.started);
            if (op == null)
            {
                Debug.LogWarning($"Input: no rebinding is waiting for a control ('{controlPath}' ignored).");
                return;
            }
            var control = Resolve(controlPath).FirstOrDefault();
            if (control == null)
            {
                Debug.LogWarning($"Input: no control at '{controlPath}'.");
                return;
            }
            op.OnControl(control);
        }

        // ---------------- the frame ----------------

        /// <summary>Start of a frame: last frame's presses are released (canceled), then the host's queued input is delivered and the
        /// enabled Move/Navigate actions take the held move value (as a value action's initial state check does when enabled).</summary>
        static void BeginFrame()
        {
            foreach (var a in s_Held.ToList())
            {
                s_Held.Remove(a);
                if (a.enabled && !IsMoveAction(a)) a.ChangeValue(a.IsVector2 ? (object)Vector2.zero : 0f, null);
            }
            var queue = s_Queue.ToList();
            s_Queue.Clear();
            foreach (var q in queue) Messages.Guard(q);
            foreach (var a in s_Enabled.ToList())
                if (a.enabled && IsMoveAction(a) && !s_Held.Contains(a) && !Equals(a.CurrentValue, s_Move)) a.ChangeValue(s_Move, a.PickControl());
            foreach (var op in s_Rebinds.ToList())
                if (op.TimedOut) op.Cancel();
        }
    }
}
