// Stand-in for the player's hands (StandIn.InputDriver, the host's API): press, move and bind commands, queued and delivered at
// the start of the next frame by the Input System stand-in (UnityEngine.InputSystem.InputRuntime).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace StandIn
{
    public static class InputDriver
    {
        /// <summary>Presses every enabled action of that name ("Submit", or "UI/Submit"), case-insensitive, in the next frame: started
        /// and performed then, canceled in the frame after; actions bound to the same control react too. With no such action, a
        /// KeyCode name presses that key (legacy Input and the Input System's keyboard or mouse; JoystickButton0-9 a gamepad's
        /// south, east, west, north, shoulders, select, start and stick buttons, plugging a gamepad in if none is). Returns whether anything reacts.</summary>
        public static bool Press(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return false;
            name = name.Trim();
            var actions = InputRuntime.Enabled.Where(a => NameMatches(a, name)).ToList();
            if (actions.Count > 0)
            {
                InputRuntime.Enqueue(() => InputRuntime.DeliverPress(actions, new List<InputControl>()));
                return true;
            }
            if (!Enum.TryParse(name, true, out KeyCode key) || int.TryParse(name, out _)) return false;
            Input.Press(key);
            InputRuntime.Enqueue(() =>
            {
                var control = ControlFor(key);
                InputRuntime.DeliverPress(new List<InputAction>(), control != null ? new List<InputControl> { control } : new List<InputControl>());
            });
            return true;
        }

        /// <summary>Holds the move value: every enabled "Move" and "Navigate" action takes it in the next frame (and any enabled
        /// later, as Unity's initial state check does) until another Move; Vector2.zero lets go.</summary>
        public static void Move(Vector2 value)
        {
            InputRuntime.Touch();
            InputRuntime.Enqueue(() => InputRuntime.s_Move = value);
        }

        /// <summary>Gives the waiting interactive rebinding the control at that path ("&lt;Keyboard&gt;/k", "/Mouse/rightButton") in the next frame.</summary>
        public static void Bind(string controlPath) => InputRuntime.Enqueue(() => InputRuntime.DeliverBind(controlPath));

        /// <summary>Forgets queued input, the held move value, enabled actions and waiting rebinds; the devices are a Keyboard and a Mouse again.</summary>
        public static void Reset() => InputRuntime.Reset();

        static bool NameMatches(InputAction a, string name)
        {
            if (string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)) return true;
            int slash = name.IndexOf('/');
            return slash > 0 && a.actionMap != null
                && string.Equals(a.actionMap.name, name.Substring(0, slash), StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.name, name.Substring(slash + 1), StringComparison.OrdinalIgnoreCase);
        }

        static InputControl ControlFor(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
            {
                var mouse = Mouse.current;
                if (mouse == null) return null;
                switch (key)
                {
                    case KeyCode.Mouse0: return mouse.leftButton;
                    case KeyCode.Mouse1: return mouse.rightButton;
                    case KeyCode.Mouse2: return mouse.middleButton;
                    case KeyCode.Mouse3: return mouse.backButton;
                    case KeyCode.Mouse4: return mouse.forwardButton;
                    default: return null;
                }
            }
            if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton9)
            {
                var pad = Gamepad.current ?? InputSystem.AddDevice<Gamepad>();
                switch (key - KeyCode.JoystickButton0)
                {
                    case 0: return pad.buttonSouth;
                    case 1: return pad.buttonEast;
                    case 2: return pad.buttonWest;
                    case 3: return pad.buttonNorth;
                    case 4: return pad.leftShoulder;
                    case 5: return pad.rightShoulder;
                    case 6: return pad.selectButton;
                    case 7: return pad.startButton;
                    case 8: return pad.leftStickButton;
                    default: return pad.rightStickButton;
                }
            }
            var keyboard = Keyboard.current;
            var k = ToKey(key);
            return keyboard != null && k != Key.None ? keyboard[k] : null;
        }

        static Key ToKey(KeyCode code)
        {
            string s = code.ToString();
            if (code >= KeyCode.Alpha0 && code <= KeyCode.Alpha9) return Parse("Digit" + s.Substring(5));
            if (code >= KeyCode.Keypad0 && code <= KeyCode.Keypad9) return Parse("Numpad" + s.Substring(6));
            switch (code)
            {
                case KeyCode.Return: return Key.Enter;
                case KeyCode.BackQuote: return Key.Backquote;
                case KeyCode.Numlock: return Key.NumLock;
                case KeyCode.LeftControl: return Key.LeftCtrl;
                case KeyCode.RightControl: return Key.RightCtrl;
                case KeyCode.KeypadEnter: return Key.NumpadEnter;
                case KeyCode.KeypadPeriod: return Key.NumpadPeriod;
                case KeyCode.KeypadDivide: return Key.NumpadDivide;
                case KeyCode.KeypadMultiply: return Key.NumpadMultiply;
                case KeyCode.KeypadMinus: return Key.NumpadMinus;
                case KeyCode.KeypadPlus: return Key.NumpadPlus;
                case KeyCode.KeypadEquals: return Key.NumpadEquals;
            }
            return Parse(s);
        }

        static Key Parse(string name) => Enum.TryParse(name, true, out Key k) ? k : Key.None;
    }
}
