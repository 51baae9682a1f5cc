// Stand-in for Unity's new input system package (UnityEngine.InputSystem): devices, PlayerInput, callback contexts.
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; } = new Keyboard();
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();
    }

    public class Gamepad : InputDevice
    {
        /// <summary>Host side: set when a pad is connected, null when none is.</summary>
        public static Gamepad current;
        public float lowFrequency, highFrequency;
        public bool hapticsPaused;

        public void PauseHaptics() => hapticsPaused = true;
        public void ResumeHaptics() => hapticsPaused = false;
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            this.lowFrequency = lowFrequency;
            this.highFrequency = highFrequency;
        }
    }

    public class PlayerInput : Behaviour
    {
        // Keyboard is the first scheme of the game's actions, so it is current until a switch.
        public string currentControlScheme { get; private set; } = "Keyboard";
        public bool neverAutoSwitchControlSchemes;
        public InputDevice[] devices;

        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            // Pairing fails for a device that isn't there, so the scheme is not switched.
            if (System.Array.IndexOf(devices, null) >= 0) throw new System.ArgumentNullException(nameof(devices));
            currentControlScheme = controlScheme;
            this.devices = devices;
            return true;
        }
    }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object value;
            private readonly InputActionPhase phase;

            /// <summary>Host side: what PlayerInput hands to an action's callback.</summary>
            public CallbackContext(object value, InputActionPhase phase)
            {
                this.value = value;
                this.phase = phase;
            }

            public T ReadValue<T>() where T : struct => value is T t ? t : default;
            public bool ReadValueAsButton() => value is bool b ? b : value is float f && f >= 0.5f;
            public bool canceled => phase == InputActionPhase.Canceled;
        }
    }
}
