// Stand-in for the Unity Input System package: Keyboard, Gamepad and Mouse with the controls the game reads.
// The host adds devices (InputSystem.AddDevice) and presses, releases or sets their controls between frames;
// "this frame" compares with the state latched at the end of the previous frame; delta and scroll last one frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        internal abstract void Latch();
    }

    /// <summary>A button or an analog trigger: pressed from half travel.</summary>
    public class ButtonControl : InputControl
    {
        float value, previous;

        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame => isPressed && previous < 0.5f;
        public bool wasReleasedThisFrame => !isPressed && previous >= 0.5f;
        public float ReadValue() => value;

        /// <summary>
        /// Press, Release and Set exist only in this stub; Unity's controls get their state from
        /// input events, not from methods like these.
        /// </summary>
        public void Press() => value = 1f;
        public void Release() => value = 0f;
        public void Set(float amount) => value = amount;

        internal override void Latch() => previous = value;
    }

    public sealed class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        readonly bool lastsOneFrame;
        Vector2 value;

        internal Vector2Control(bool lastsOneFrame = false) { this.lastsOneFrame = lastsOneFrame; }

        public Vector2 ReadValue() => value;
        public void Set(Vector2 amount) => value = amount;

        internal override void Latch()
        {
            if (lastsOneFrame) value = Vector2.zero;
        }
    }

    public sealed class StickControl : Vector2Control { }

    public sealed class DpadControl : InputControl
    {
        public ButtonControl up { get; } = new ButtonControl();
        public ButtonControl down { get; } = new ButtonControl();
        public ButtonControl left { get; } = new ButtonControl();
        public ButtonControl right { get; } = new ButtonControl();

        internal override void Latch()
        {
            up.Latch();
            down.Latch();
            left.Latch();
            right.Latch();
        }
    }
}

namespace UnityEngine.InputSystem
{
    public abstract class InputDevice
    {
        internal void Latch()
        {
            foreach (PropertyInfo p in GetType().GetProperties().Where(p => typeof(InputControl).IsAssignableFrom(p.PropertyType)))
                ((InputControl)p.GetValue(this)).Latch();
        }

        internal abstract void MakeCurrent(bool current);
    }

    public sealed class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }

        /// <summary>
        /// Only these keys exist here, while Unity's Keyboard has a control for every key.
        /// </summary>
        public KeyControl tabKey { get; } = new KeyControl();
        public KeyControl escapeKey { get; } = new KeyControl();
        public KeyControl enterKey { get; } = new KeyControl();
        public KeyControl numpadEnterKey { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl digit1Key { get; } = new KeyControl();
        public KeyControl digit2Key { get; } = new KeyControl();
        public KeyControl digit3Key { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();

        internal override void MakeCurrent(bool isCurrent) => current = isCurrent ? this : null;
    }

    public sealed class Gamepad : InputDevice
    {
        public static Gamepad current { get; private set; }

        public ButtonControl buttonSouth { get; } = new ButtonControl();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonWest { get; } = new ButtonControl();
        public ButtonControl buttonNorth { get; } = new ButtonControl();
        public ButtonControl leftShoulder { get; } = new ButtonControl();
        public ButtonControl rightShoulder { get; } = new ButtonControl();
        public ButtonControl leftTrigger { get; } = new ButtonControl();
        public ButtonControl rightTrigger { get; } = new ButtonControl();
        public ButtonControl leftStickButton { get; } = new ButtonControl();
        public ButtonControl rightStickButton { get; } = new ButtonControl();
        /// <summary>
        /// These sticks give only a Vector2; Unity's StickControl also has up, down, left, right, x
        /// and y child controls.
        /// </summary>
        public StickControl leftStick { get; } = new StickControl();
        public StickControl rightStick { get; } = new StickControl();
        public DpadControl dpad { get; } = new DpadControl();

        internal override void MakeCurrent(bool isCurrent) => current = isCurrent ? this : null;
    }

    public sealed class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        /// <summary>
        /// Only these three controls exist here; Unity's Mouse also has position, rightButton,
        /// middleButton and more.
        /// </summary>
        public Vector2Control delta { get; } = new Vector2Control(true);
        public Vector2Control scroll { get; } = new Vector2Control(true);
        public ButtonControl leftButton { get; } = new ButtonControl();

        internal override void MakeCurrent(bool isCurrent) => current = isCurrent ? this : null;
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            devices.Add(device);
            device.MakeCurrent(true);
            return device;
        }

        internal static void Latch() => devices.ForEach(d => d.Latch());

        internal static void RemoveAll()
        {
            devices.ForEach(d => d.MakeCurrent(false));
            devices.Clear();
        }
    }
}
