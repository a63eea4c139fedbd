// Stand-in for UnityEngine.Input (plain C#, no Unity): state set by the host through the Set* calls below,
// pressed keys and touches last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324, JoystickButton0 = 330, JoystickButton1 = 331 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_queuedDown = new HashSet<KeyCode>(), s_queuedUp = new HashSet<KeyCode>();
        static readonly bool[] s_mouse = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static List<Touch> s_touches = new List<Touch>();
        static List<Touch> s_nextTouches;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        /// <summary>
        /// Always true in this stub, whatever the device, unlike Unity, which reports whether the
        /// device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        /// <summary>
        /// Always empty in this stub, so typed text never arrives, unlike Unity, which gives the
        /// characters typed this frame.
        /// </summary>
        public static string inputString { get { return ""; } }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_mouseUp[button]; }
        /// <summary>
        /// An axis that was never set reads 0 in this stub, unlike Unity, which throws
        /// ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return s_axes.TryGetValue(axisName, out var v) ? v : 0f; }
        /// <summary>
        /// Neither call smooths in this stub, so both return the last value set, unlike Unity,
        /// where GetAxis smooths keyboard input and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        // ---- host setters (stand-in only) ----
        /// <summary>Presses (true) or releases (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed) { (pressed ? s_queuedDown : s_queuedUp).Add(key); }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        /// <summary>Presses or releases a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_mouse[button] == pressed) return;
            s_mouse[button] = pressed;
            (pressed ? s_mouseDown : s_mouseUp)[button] = true;
        }
        /// <summary>The touches seen during the next frame (empty for none).</summary>
        public static void SetTouches(params Touch[] touches) { s_nextTouches = new List<Touch>(touches); }

        internal static void BeginFrame()
        {
            foreach (var k in s_queuedDown) { if (s_held.Add(k)) s_down.Add(k); }
            foreach (var k in s_queuedUp) { if (s_held.Remove(k)) s_up.Add(k); }
            s_queuedDown.Clear(); s_queuedUp.Clear();
            if (s_nextTouches != null) { s_touches = s_nextTouches; s_nextTouches = null; }
        }
        internal static void EndFrame()
        {
            s_down.Clear(); s_up.Clear();
            for (int i = 0; i < 3; i++) s_mouseDown[i] = s_mouseUp[i] = false;
        }
        internal static void Reset()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queuedDown.Clear(); s_queuedUp.Clear(); s_axes.Clear();
            s_touches = new List<Touch>(); s_nextTouches = null; mousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++) s_mouse[i] = s_mouseDown[i] = s_mouseUp[i] = false;
        }
    }
}
