// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager:
// a table of virtual buttons and axes by name, created on demand.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// This always behaves like the Standard Assets manager's mobile input mode. That manager's
    /// standalone mode reads UnityEngine.Input instead and throws when buttons or axes are set from
    /// code.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        private class VirtualButton
        {
            public bool pressed;
            public int pressedFrame = -5;
            public int releasedFrame = -5;
        }

        private static readonly Dictionary<string, VirtualButton> s_Buttons = new Dictionary<string, VirtualButton>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        private static VirtualButton Button(string name)
        {
            VirtualButton button;
            // A null name becomes the empty name here, whereas the Standard Assets dictionary
            // lookup would throw on a null key.
            if (!s_Buttons.TryGetValue(name ?? string.Empty, out button))
            {
                button = new VirtualButton();
                s_Buttons[name ?? string.Empty] = button;
            }
            return button;
        }

        public static float GetAxis(string name)
        {
            float value;
            s_Axes.TryGetValue(name ?? string.Empty, out value);
            return value;
        }

        public static void SetAxis(string name, float value)
        {
            s_Axes[name ?? string.Empty] = value;
        }

        public static void SetAxisZero(string name)
        {
            SetAxis(name, 0f);
        }

        // Down during the frame after the press; held until released; up during the frame after the release.
        public static bool GetButton(string name)
        {
            return Button(name).pressed;
        }

        public static bool GetButtonDown(string name)
        {
            return Button(name).pressedFrame == Time.frameCount - 1;
        }

        public static bool GetButtonUp(string name)
        {
            return Button(name).releasedFrame == Time.frameCount - 1;
        }

        public static void SetButtonDown(string name)
        {
            VirtualButton button = Button(name);
            if (button.pressed)
            {
                return;
            }
            button.pressed = true;
            button.pressedFrame = Time.frameCount;
        }

        public static void SetButtonUp(string name)
        {
            VirtualButton button = Button(name);
            button.pressed = false;
            button.releasedFrame = Time.frameCount;
        }

        // Non-Unity (tests): forget every button and axis.
        public static void Reset()
        {
            s_Buttons.Clear();
            s_Axes.Clear();
        }
    }
}
