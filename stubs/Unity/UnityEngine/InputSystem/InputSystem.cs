// Stand-in for Unity's Input System InputSystem (UnityEngine.InputSystem); not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> connected = new List<InputDevice>();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(connected.ToArray());

        /// <summary>Host side: connects a new device named after its layout ("Gamepad", or "Gamepad1", "Gamepad2", ...
        /// while the earlier names are taken) and tells onDeviceChange (Added).</summary>
        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            string baseName = name ?? device.layout;
            device.name = baseName;
            for (int suffix = 1; connected.Exists(other => string.Equals(other.name, device.name, StringComparison.OrdinalIgnoreCase)); suffix++)
            {
                device.name = baseName + suffix;
            }
            connected.Add(device);
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        /// <summary>Host side: disconnects the device and tells onDeviceChange (Removed).</summary>
        public static void RemoveDevice(InputDevice device)
        {
            if (connected.Remove(device))
            {
                onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
            }
        }
    }
}
