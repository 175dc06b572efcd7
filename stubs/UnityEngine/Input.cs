// Stand-in for UnityEngine.Input (Unity engine): mouse button 0, touch 0 and keys, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode { None = 0, Escape = 27 }

    public partial struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        internal static Vector2 s_Position;
        internal static bool s_Pressed;
        internal static readonly HashSet<KeyCode> s_HeldKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static bool s_Down, s_Held, s_Up;
        static Vector2 s_FramePos, s_PrevPos;

        public static Vector3 mousePosition => s_FramePos;
        /// <summary>
        /// Only button 0 ever reads as pressed here, while Unity also reports the right (1) and
        /// middle (2) buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        /// <summary>
        /// The single pointer counts as one touch while held and in its release frame. In Unity a
        /// mouse gives no touches, and every finger counts.
        /// </summary>
        public static int touchCount => s_Held || s_Up ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            bool moved = (s_FramePos - s_PrevPos).sqrMagnitude > 0;
            return new Touch { position = s_FramePos, phase = s_Down ? TouchPhase.Began : s_Up ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary };
        }
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);

        internal static void NextFrame()
        {
            s_Down = s_Pressed && !s_Held;
            s_Up = !s_Pressed && s_Held;
            s_Held = s_Pressed;
            s_PrevPos = s_FramePos;
            s_FramePos = s_Position;
            if (s_Down) s_PrevPos = s_FramePos;
            s_PrevKeys.Clear(); s_PrevKeys.UnionWith(s_Keys);
            s_Keys.Clear(); s_Keys.UnionWith(s_HeldKeys);
        }

        internal static void Reset()
        {
            s_Position = s_FramePos = s_PrevPos = Vector2.zero;
            s_Pressed = s_Down = s_Held = s_Up = false;
            s_HeldKeys.Clear(); s_Keys.Clear(); s_PrevKeys.Clear();
        }
    }
}
