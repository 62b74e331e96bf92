// Stand-in for the Unity engine's Input, KeyCode, Time, Debug and Application. The host sets the
// buttons, keys and axes held (SetButton, SetKey, SetAxis: the stand-in's own); Down and Up hold in
// the frame where the state changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        LeftControl = 306
    }

    public static class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> heldLastFrame = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetButton(string buttonName, bool down)
        {
            Hold("button:" + buttonName, down);
        }

        public static void SetKey(string keyName, bool down)
        {
            Hold("key:" + keyName, down);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            SetKey(key.ToString(), down);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        private static void Hold(string id, bool down)
        {
            if (down)
            {
                held.Add(id);
            }
            else
            {
                held.Remove(id);
            }
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            axes.Clear();
        }

        /// <summary>
        /// A name that was never set gives 0 or false here; Unity throws an ArgumentException for
        /// an axis or button that the Input Manager does not define.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return held.Contains("button:" + buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return Down("button:" + buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return Up("button:" + buttonName);
        }

        public static bool GetKeyDown(string keyName)
        {
            return Down("key:" + keyName);
        }

        /// <summary>
        /// A KeyCode is keyed by its enum name, so KeyCode.LeftControl and Unity's string name for
        /// the same key, "left ctrl", count as two different keys here.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return GetKeyDown(key.ToString());
        }

        public static bool GetKeyUp(string keyName)
        {
            return Up("key:" + keyName);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return GetKeyUp(key.ToString());
        }

        private static bool Down(string id)
        {
            return held.Contains(id) && !heldLastFrame.Contains(id);
        }

        private static bool Up(string id)
        {
            return !held.Contains(id) && heldLastFrame.Contains(id);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// The engine's time since the world began, read by the microphone stand-in too.
        /// </summary>
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set once Quit was called (the stand-in's own).
        /// </summary>
        public static bool quit { get; internal set; }

        /// <summary>
        /// Only sets the flag; Unity's Quit closes the player.
        /// </summary>
        public static void Quit()
        {
            quit = true;
        }
    }
}
