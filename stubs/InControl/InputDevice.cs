// Stand-in for InControl's InputDevice (InControl): named controls, sticks and d-pad, committed by InputManager each frame.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        // Values set from outside (Gamepad.SetControl), read at the next commit.
        internal readonly Dictionary<InputControlType, float> rawValues = new Dictionary<InputControlType, float>();
        internal ulong lastChangeTick;

        public string Name { get; }
        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();
        // Pressed while any button (Action1, Action2, Start) is.
        public InputControl AnyButton { get; } = new InputControl();

        public InputDevice() : this(null) { }
        public InputDevice(string name) { Name = name ?? GetType().Name; }

        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        // As in InControl, Command is pressed with Start too.
        public InputControl Command => GetControl(InputControlType.Command);
        public bool CommandWasPressed => Command.WasPressed;
        public InputControl LeftStickUp => GetControl(InputControlType.LeftStickUp);
        public InputControl LeftStickDown => GetControl(InputControlType.LeftStickDown);
        public InputControl LeftStickLeft => GetControl(InputControlType.LeftStickLeft);
        public InputControl LeftStickRight => GetControl(InputControlType.LeftStickRight);
        public InputControl DPadUp => GetControl(InputControlType.DPadUp);
        public InputControl DPadDown => GetControl(InputControlType.DPadDown);
        public InputControl DPadLeft => GetControl(InputControlType.DPadLeft);
        public InputControl DPadRight => GetControl(InputControlType.DPadRight);

        public bool HasControl(InputControlType type) => controls.ContainsKey(type);
        public InputControl GetControl(InputControlType type) => controls.TryGetValue(type, out var c) ? c : InputControl.Null;

        internal void AddControl(InputControlType type) => controls[type] = new InputControl();

        float Raw(InputControlType type) => rawValues.TryGetValue(type, out var v) ? v : 0f;

        /// <summary>
        /// Commit reads only rawValues, so a control changes only when a value is set from outside;
        /// InControl's real devices read their hardware on each update.
        /// </summary>
        internal void Commit(ulong tick)
        {
            bool changed = false, anyButton = false;
            foreach (var pair in controls)
            {
                var type = pair.Key;
                float v = Raw(type);
                if (type == InputControlType.Command)
                    v = Mathf.Max(v, Raw(InputControlType.Start));
                changed |= pair.Value.Commit(v);
                if (type >= InputControlType.Action1 && type <= InputControlType.Start) anyButton |= pair.Value.IsPressed;
            }
            AnyButton.Commit(anyButton ? 1f : 0f);
            LeftStick.Commit(Axes(InputControlType.LeftStickUp));
            RightStick.Commit(Axes(InputControlType.RightStickUp));
            DPad.Commit(Axes(InputControlType.DPadUp));
            if (changed) lastChangeTick = tick;
        }

        // up, down, left, right follow each other in InputControlType.
        Vector2 Axes(InputControlType up) =>
            new Vector2(GetControl(up + 3).Value - GetControl(up + 2).Value, GetControl(up).Value - GetControl(up + 1).Value);
    }
}
