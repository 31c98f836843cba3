// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode: state set by the host, no devices.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only these keys exist in this stub, with Unity's numeric values; Unity's KeyCode defines
    /// many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Space = 32,
        A = 97,
        D = 100,
        F = 102,
        G = 103,
        H = 104,
        J = 106,
        M = 109,
        P = 112,
        Q = 113,
        S = 115,
        W = 119,
        X = 120,
        Z = 122
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> wentDown = new HashSet<KeyCode>();
        private static bool mouseHeld;
        private static bool mouseWentDown;
        private static bool mouseWentUp;
        private static Vector3 mouse;
        private static Touch[] current = new Touch[0];

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return wentDown.Contains(key);
        }

        /// <summary>
        /// Only the left button (0) is tracked here; Unity also reports the right and middle
        /// buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseWentDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseWentUp;
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])current.Clone(); }
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                if (held.Add(key))
                {
                    wentDown.Add(key);
                }
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void SetMouse(Vector3 position, bool button)
        {
            mouse = position;
            if (button && !mouseHeld)
            {
                mouseWentDown = true;
            }
            if (!button && mouseHeld)
            {
                mouseWentUp = true;
            }
            mouseHeld = button;
        }

        // As Unity does on touch devices, the first touch also drives the mouse.
        internal static void SetTouches(Touch[] touches)
        {
            bool had = current.Length > 0;
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            if (current.Length > 0)
            {
                Touch t = current[0];
                bool down = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
                SetMouse(new Vector3(t.position.x, t.position.y, 0f), down);
            }
            else if (had)
            {
                SetMouse(mouse, false);
            }
        }

        internal static void EndFrame()
        {
            wentDown.Clear();
            mouseWentDown = false;
            mouseWentUp = false;
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
            mouseHeld = false;
            mouse = Vector3.zero;
            current = new Touch[0];
        }
    }
}
