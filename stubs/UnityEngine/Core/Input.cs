// Stand-in for the Unity engine's Input (UnityEngine): mouse and keys set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        // Stand-in only setter.
        public static Vector3 mousePosition { get; set; }

        // Stand-in only: press or release a key; a mouse button i is KeyCode.Mouse0 + i.
        // A press (release) makes GetKeyDown (GetKeyUp) true until the end of the next EngineLoop.Step.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed == held.Contains(key)) return;
            if (pressed) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void ResetState()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
