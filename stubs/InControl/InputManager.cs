// Stand-in for InControl's InputManager (InControl): attached devices, the active device, the per-frame commit.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static ulong tick;

        public static ReadOnlyCollection<InputDevice> Devices { get; } = devices.AsReadOnly();
        // The device whose controls changed most recently; InputDevice.Null before any input.
        public static InputDevice ActiveDevice { get; private set; } = InputDevice.Null;

        public static void AttachDevice(InputDevice device)
        {
            if (!devices.Contains(device)) devices.Add(device);
        }

        public static void DetachDevice(InputDevice device)
        {
            devices.Remove(device);
            if (ActiveDevice == device) ActiveDevice = InputDevice.Null;
        }

        // Called by the player loop at the start of each frame.
        internal static void UpdateDevices()
        {
            tick++;
            foreach (var device in devices)
            {
                device.Commit(tick);
                if (device.lastChangeTick == tick && ActiveDevice.lastChangeTick < tick) ActiveDevice = device;
            }
        }
    }
}
