// Stand-in for the player's input devices: the host holds keys and buttons and moves the mouse between frames.
using UnityEngine;

namespace StandIn
{
    public static class Devices
    {
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                Input.held.Add(key);
            else
                Input.held.Remove(key);
        }

        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        /// <summary>Mouse position in screen pixels, as Input.mousePosition reports it.</summary>
        public static void SetMousePosition(Vector3 position) => Input.mouse = position;

        /// <summary>The window gains or loses focus: OnApplicationFocus to every behaviour of an active object.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (var go in Lifecycle.LiveObjects())
            {
                if (go.activeInHierarchy)
                    Messages.SendTo(go, "OnApplicationFocus", focus);
            }
        }
    }
}
