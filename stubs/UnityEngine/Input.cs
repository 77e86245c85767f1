// Stand-in for UnityEngine: Input, set by the host (PressKey, PressMouse, mousePosition) for the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mPending, mDown;

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mDown;

        public static void PressKey(KeyCode key) => pending.Add(key);
        public static void PressMouse() => mPending = true;

        internal static void Latch()
        {
            (down, pending) = (pending, down);
            pending.Clear();
            mDown = mPending;
            mPending = false;
        }

        internal static void EndFrame() { down.Clear(); mDown = false; }
    }
}
