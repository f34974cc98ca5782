// Stands in for Unity's engine API (UnityEngine): Input (mouse, keys, touches) fed by the player through stand-in setters.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse, nextMouse;
        static bool down, nextDown, pressed, released;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

        public static bool simulateMouseWithTouches { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && released;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        // no touch screen here: the game reads the mouse
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");

        /// <summary>Stand-in: mouse position and left button state from the next frame on.</summary>
        public static void SetMouse(Vector3 position, bool buttonDown) { nextMouse = position; nextDown = buttonDown; }
        /// <summary>Stand-in: the key goes down during the next frame.</summary>
        public static void SetKeyDown(KeyCode key) => nextKeys.Add(key);

        internal static void BeginFrame()
        {
            mouse = nextMouse;
            pressed = nextDown && !down;
            released = !nextDown && down;
            down = nextDown;
            keysDown.UnionWith(nextKeys);
            nextKeys.Clear();
        }

        internal static void EndFrame()
        {
            pressed = released = false;
            keysDown.Clear();
        }
    }
}
