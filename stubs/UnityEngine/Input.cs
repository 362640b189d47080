// Stand-in for the Unity engine's input: keys, mouse buttons and axes as the host sets them. A key
// is down or up in the frame where its state differs from the frame before.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> lastFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> frameBefore = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static Input()
        {
            Host.BeginFrame += () =>
            {
                frameBefore = lastFrame;
                lastFrame = new HashSet<KeyCode>(held);
            };
        }

        /// <summary>The host's part: a key or mouse button (Mouse0 and on) goes down or up.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                held.Add(key);
            else
                held.Remove(key);
        }

        /// <summary>The host's part: the value of a named axis.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void Clear()
        {
            held.Clear();
            lastFrame.Clear();
            frameBefore.Clear();
            axes.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !frameBefore.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held.Contains(key) && frameBefore.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode key in held)
                {
                    if (!frameBefore.Contains(key))
                        return true;
                }
                return false;
            }
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }
}
