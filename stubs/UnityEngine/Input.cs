// Stand-in for UnityEngine's Input (keys, touches and acceleration, all set by the host through Engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Moved and Stationary, numbered 1 and 2; they are absent here, so no touch can
    /// be in those phases.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        RightArrow = 275,
        LeftArrow = 276,
        F12 = 293,
    }

    /// <summary>
    /// Only key down and up edges are readable here; Unity also offers GetKey for held keys and
    /// lookups by string key name.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> Pending = new List<KeyValuePair<KeyCode, bool>>();
        internal static Touch[] touchList = new Touch[0];
        internal static Vector3 accelerationValue = new Vector3(0f, 0f, -1f);

        internal static void Queue(KeyCode key, bool down) => Pending.Add(new KeyValuePair<KeyCode, bool>(key, down));

        /// <summary>Applies at most one queued change per key for the new frame.</summary>
        internal static void BeginFrame()
        {
            Down.Clear();
            Up.Clear();
            if (Pending.Count == 0)
            {
                return;
            }
            var changed = new HashSet<KeyCode>();
            for (int i = 0; i < Pending.Count; i++)
            {
                KeyValuePair<KeyCode, bool> e = Pending[i];
                if (!changed.Add(e.Key))
                {
                    continue;
                }
                Pending.RemoveAt(i--);
                if (e.Value && Held.Add(e.Key))
                {
                    Down.Add(e.Key);
                }
                else if (!e.Value && Held.Remove(e.Key))
                {
                    Up.Add(e.Key);
                }
            }
        }

        internal static void Clear()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            Pending.Clear();
            touchList = new Touch[0];
            accelerationValue = new Vector3(0f, 0f, -1f);
        }

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        public static Touch[] touches => (Touch[])touchList.Clone();
        public static int touchCount => touchList.Length;
        public static Vector3 acceleration => accelerationValue;
    }
}
