// Stand-in for the engine's (Unity 4) Input, KeyCode and Touch. The host sets the input through
// the Set... members; the scripts read it as they would on a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Members here are numbered from 0 in the order listed. Unity's KeyCode values follow
        /// character codes instead (Backspace is 8, Return 13, A 97), so a cast between KeyCode and
        /// int gives other results than in Unity.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], down = new bool[3], up = new bool[3];
        static Vector3 mouse, lastMouse, frameMouseDelta;
        static float scroll, frameScroll;
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get { return mouse; } }
        public static Vector3 acceleration;
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        /// <summary>"Mouse X"/"Mouse Y": the pointer's move this frame times 0.1; "Mouse ScrollWheel": this frame's scroll.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return frameMouseDelta.x * 0.1f;
                case "Mouse Y": return frameMouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return frameScroll;
                // Any other axis name gives 0 here, "Horizontal" and "Vertical" included. Unity
                // instead throws for an axis not set up in the Input Manager.
                default: return 0f;
            }
        }

        // The host's side.
        public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void SetMouseButton(int button, bool held)
        {
            if (held && !buttons[button]) down[button] = true;
            if (!held && buttons[button]) up[button] = true;
            buttons[button] = held;
        }
        public static void Scroll(float delta) { scroll += delta; }
        public static void SetTouches(params Touch[] current) { touches = current; }

        internal static void BeginFrame()
        {
            frameMouseDelta = mouse - lastMouse;
            lastMouse = mouse;
            frameScroll = scroll;
            scroll = 0;
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
            frameMouseDelta = Vector3.zero;
            frameScroll = 0;
        }

        internal static void Clear()
        {
            keys.Clear();
            for (int i = 0; i < 3; i++) buttons[i] = down[i] = up[i] = false;
            mouse = lastMouse = frameMouseDelta = acceleration = Vector3.zero;
            scroll = frameScroll = 0;
            touches = new Touch[0];
        }
    }
}
