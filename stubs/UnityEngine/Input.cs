// Part of the Unity engine stand-in: input state, which the host or a test sets through the Press/Release/Touch entries (stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a subset of Unity's key codes is declared, but each one listed keeps Unity's numeric
    /// value.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    /// <summary>
    /// Only six of Unity's Touch properties exist here; pressure, radius, rawPosition, type and the
    /// stylus angles are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        static readonly List<Touch> currentTouches = new List<Touch>();

        /// <summary>
        /// This stub lets the host set the pointer position, whereas Unity's Input.mousePosition is
        /// read-only and follows the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => held.Count > 0;
        public static int touchCount => currentTouches.Count;
        public static Touch GetTouch(int index) => currentTouches[index];
        public static Touch[] touches => currentTouches.ToArray();

        // Stand-in only: a key goes down or up; GetKeyDown/GetKeyUp report it during the next frame.
        public static void Press(KeyCode key)
        {
            held.Add(key);
            downFrame[key] = Time.frameCount + 1;
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
            upFrame[key] = Time.frameCount + 1;
        }

        // Stand-in only: the touches that GetTouch reports until changed.
        public static void SetTouches(params Touch[] current)
        {
            currentTouches.Clear();
            currentTouches.AddRange(current);
        }

        internal static void Reset()
        {
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
            currentTouches.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }
}
