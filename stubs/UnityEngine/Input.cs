// Stand-in for the engine's input: the host presses keys and sets the mouse and touches, which the
// scripts read during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Mouse0 = 323,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition = Vector3.zero;

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        /// <summary>Host side: the key goes down; GetKeyDown answers true until the frame ends.</summary>
        public static void PressKey(KeyCode key)
        {
            s_down.Add(key);
            s_held.Add(key);
        }

        /// <summary>Host side: the key comes up.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            s_held.Remove(key);
        }

        /// <summary>Host side: the touches the scripts see.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_held.Contains(KeyCode.Mouse0 + button);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }
    }
}
