// Stand-in for UnityEngine.Input (the legacy input manager) and KeyCode: the host's "press" of a key name makes it down for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_PressFrame = new Dictionary<KeyCode, int>();

        /// <summary>The host presses a key: it is down (and held) during the next frame and up in the one after.</summary>
        internal static void Press(KeyCode key) => s_PressFrame[key] = Time.frameCount;

        internal static void Reset() => s_PressFrame.Clear();

        static bool PressedIn(KeyCode key, int frame) => s_PressFrame.TryGetValue(key, out int f) && f == frame;

        public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static bool anyKey => s_PressFrame.ContainsValue(Time.frameCount);
        public static bool anyKeyDown => s_PressFrame.ContainsValue(Time.frameCount);
        public static string inputString => "";
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int index) => default;

        public static bool GetKeyDown(KeyCode key) => PressedIn(key, Time.frameCount);
        /// <summary>
        /// This is true only in the frame of a press, so a key is never held across frames here.
        /// Unity's GetKey stays true every frame the key is held down.
        /// </summary>
        public static bool GetKey(KeyCode key) => PressedIn(key, Time.frameCount);
        public static bool GetKeyUp(KeyCode key) => PressedIn(key, Time.frameCount - 1);
        /// <summary>
        /// A name that does not parse as a KeyCode gives false here. Unity throws for an unknown
        /// key name, and its key names (such as "left shift") differ from the enum names parsed
        /// here.
        /// </summary>
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static string[] GetJoystickNames() => Array.Empty<string>();
        public static void ResetInputAxes() { }
    }
}
