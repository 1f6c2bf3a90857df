// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode (not Unity): the state the host sets for the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// SetKey and SetTouches only record wanted state. Each NextFrame call makes that state current
    /// and keeps the last frame's held keys, so GetKeyDown and GetKeyUp compare two frames. For
    /// example, after SetKey(Space, true), held is {Space} and previous is {}, so GetKeyDown(Space)
    /// is true for one frame only. The first touch sets mousePosition and, unless it is Ended or
    /// Canceled, holds Mouse0.
    /// </summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        int m_FingerId;
        Vector2 m_Position;
        TouchPhase m_Phase;

        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            m_FingerId = fingerId;
            m_Position = position;
            m_Phase = phase;
        }

        public int fingerId { get { return m_FingerId; } }

        public Vector2 position { get { return m_Position; } }

        public TouchPhase phase { get { return m_Phase; } }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_wanted = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_previous = new HashSet<KeyCode>();
        static Vector3 s_wantedMouse;
        static bool s_wantedMouseHeld;
        static Touch[] s_wantedTouches = new Touch[0];
        static Touch[] s_touches = new Touch[0];
        static Vector3 s_mousePosition;

        /// <summary>
        /// This value is only stored. Unlike in Unity, setting it to false does not cut the touches
        /// down to one.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>
        /// Always true here, whereas Unity reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static int touchCount { get { return s_touches.Length; } }

        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return s_held.Contains(key) && !s_previous.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return !s_held.Contains(key) && s_previous.Contains(key); }

        public static bool GetKeyUp(string name) { return GetKeyUp(ToKeyCode(name)); }

        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        static KeyCode ToKeyCode(string name)
        {
            switch (name)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            KeyCode key;
            if (Enum.TryParse(name, true, out key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held) s_wanted.Add(key);
            else s_wanted.Remove(key);
        }

        internal static void SetTouches(Touch[] touches) { s_wantedTouches = touches ?? new Touch[0]; }

        // Touches drive the mouse as on Android (Input.simulateMouseWithTouches).
        internal static void NextFrame()
        {
            s_previous = s_held;
            s_held = new HashSet<KeyCode>(s_wanted);
            s_touches = (Touch[])s_wantedTouches.Clone();
            s_mousePosition = s_wantedMouse;
            bool mouseHeld = s_wantedMouseHeld;
            if (s_touches.Length > 0)
            {
                Touch first = s_touches[0];
                s_mousePosition = new Vector3(first.position.x, first.position.y, 0f);
                mouseHeld |= first.phase != TouchPhase.Ended && first.phase != TouchPhase.Canceled;
            }
            if (mouseHeld) s_held.Add(KeyCode.Mouse0);
        }

        internal static void Reset()
        {
            s_wanted.Clear();
            s_held.Clear();
            s_previous.Clear();
            s_wantedTouches = new Touch[0];
            s_touches = new Touch[0];
            s_wantedMouse = Vector3.zero;
            s_mousePosition = Vector3.zero;
            s_wantedMouseHeld = false;
        }
    }
}
