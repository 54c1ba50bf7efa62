// Stand-in for Unity's Input, KeyCode and the touch keyboard (the engine is not rebuilt): keys and mouse fed by the host (EngineHost.PressKey / SetMouse).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Alpha0 = 48,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56,
        Alpha9 = 57, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96, A = 97, B = 98,
        C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106,
        K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114,
        S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258,
        Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266,
        KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274,
        RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282,
        F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290,
        F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296, Numlock = 300, CapsLock = 301,
        ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309,
        RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316,
        SysReq = 317, Break = 318, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327,
        Mouse5 = 328, Mouse6 = 329, JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343,
        JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_Queued = new List<KeyCode>();     // pressed by the host: down next frame, up the frame after
        static readonly List<KeyCode> s_Releasing = new List<KeyCode>();
        static bool s_MouseWanted, s_MouseHeld;
        static string s_InputString = "";

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// In this stub, this is always zero.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static string inputString => s_InputString;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        /// <summary>
        /// In this stub, this throws for every index, matching a touchCount that is always 0.
        /// </summary>
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static string compositionString => "";
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
        public static Vector3 acceleration => Vector3.zero;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        /// <summary>
        /// In this stub, an unknown name gives false, unlike Unity, which throws an
        /// ArgumentException. Names parse as KeyCode enum names with spaces removed, so "left
        /// shift" works but Unity names such as "up" or "[1]" do not.
        /// </summary>
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// In this stub, this is always 0 for any name. Unity reads the axes set up in the Input
        /// Manager and throws an ArgumentException for an unknown axis.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        /// <summary>
        /// In this stub, this is always false. Unity throws an ArgumentException for a button that
        /// is not set up.
        /// </summary>
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static void ResetInputAxes() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); }

        static bool TryKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name)) return false;
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (n.Equals("enter", StringComparison.OrdinalIgnoreCase)) n = "Return";
            return Enum.TryParse(n, true, out key);
        }

        internal static void QueuePress(KeyCode key) { lock (s_Queued) s_Queued.Add(key); }
        internal static void SetMouse(Vector3 position, bool down) { mousePosition = position; s_MouseWanted = down; }

        // Called at the start of every frame: this frame's down/up edges.
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_InputString = "";
            foreach (var k in s_Releasing) { s_Held.Remove(k); s_Up.Add(k); }
            s_Releasing.Clear();
            lock (s_Queued)
            {
                foreach (var k in s_Queued)
                {
                    s_Down.Add(k);
                    s_Held.Add(k);
                    s_Releasing.Add(k);
                    // The character comes from the KeyCode value, so letters are always lowercase
                    // and Shift is ignored. Unity's inputString holds the characters actually
                    // typed.
                    if (k >= KeyCode.Space && k <= KeyCode.Tilde) s_InputString += (char)(int)k;
                    else if (k == KeyCode.Return) s_InputString += "\n";
                    else if (k == KeyCode.Backspace) s_InputString += "\b";
                }
                s_Queued.Clear();
            }
            // Only the left button is driven, so GetMouseButton(1) and above stay false.
            if (s_MouseWanted != s_MouseHeld)
            {
                s_MouseHeld = s_MouseWanted;
                if (s_MouseHeld) { s_Down.Add(KeyCode.Mouse0); s_Held.Add(KeyCode.Mouse0); }
                else { s_Up.Add(KeyCode.Mouse0); s_Held.Remove(KeyCode.Mouse0); }
            }
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Releasing.Clear();
            lock (s_Queued) s_Queued.Clear();
            s_MouseWanted = s_MouseHeld = false;
            mousePosition = Vector3.zero;
            s_InputString = "";
        }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 9, Search = 10 }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }
        public static bool hideInput { get; set; }
        public static bool isSupported => false;
        public static bool visible => false;
        public static Rect area => new Rect(0, 0, 0, 0);
        public string text { get; set; }
        public bool active { get; set; }
        public bool done => status == Status.Done;
        public bool wasCanceled => status == Status.Canceled;
        public Status status { get; set; } = Status.Visible;
        public int characterLimit { get; set; }
        public TouchScreenKeyboardType type { get; private set; }
        public TouchScreenKeyboard(string text, TouchScreenKeyboardType type) { this.text = text; this.type = type; active = true; }
        public static TouchScreenKeyboard Open(string text) => new TouchScreenKeyboard(text, TouchScreenKeyboardType.Default);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => new TouchScreenKeyboard(text, keyboardType);
        /// <summary>
        /// The extra options are ignored, and status stays Visible unless the caller sets it.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) => new TouchScreenKeyboard(text, keyboardType);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) => new TouchScreenKeyboard(text, keyboardType);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) => new TouchScreenKeyboard(text, keyboardType);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) => new TouchScreenKeyboard(text, keyboardType);
    }
}
