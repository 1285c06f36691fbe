// Stand-in for InControl's control types (InControl): one- and two-axis controls whose values are committed once a frame.
using System;
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        Action1, Action2, Start, Command
    }

    public class OneAxisInputControl
    {
        const float DeadZone = 0.2f;
        float value, lastValue;

        public float Value => value;
        public bool IsPressed => value != 0f;
        public bool WasPressed => value != 0f && lastValue == 0f;
        public bool WasReleased => value == 0f && lastValue != 0f;

        // Returns true when the value changed.
        internal bool Commit(float v)
        {
            lastValue = value;
            value = Math.Abs(v) < DeadZone ? 0f : v;
            return value != lastValue;
        }

        public static implicit operator bool(OneAxisInputControl control) => control.IsPressed;
    }

    public class InputControl : OneAxisInputControl
    {
        // What a device hands out for a control it lacks: never pressed.
        public static readonly InputControl Null = new InputControl();
    }

    public class TwoAxisInputControl
    {
        Vector2 vector;

        public float X => vector.x;
        public float Y => vector.y;
        public Vector2 Vector => vector;
        public Vector2 Value => vector;
        public bool IsPressed => vector.x != 0f || vector.y != 0f;

        internal void Commit(Vector2 v) { vector = v; }

        public static implicit operator bool(TwoAxisInputControl control) => control.IsPressed;
    }
}
