// Stand-in gamepad for InControl (InControl): a device with every standard control, driven by the host or a test.
namespace InControl
{
    public class Gamepad : InputDevice
    {
        public Gamepad(string name) : base(name)
        {
            for (var type = InputControlType.LeftStickUp; type <= InputControlType.Command; type++) AddControl(type);
        }

        // The value holds until set again and is committed at the next frame's input step.
        public void SetControl(InputControlType control, float value) { rawValues[control] = value; }
    }
}
