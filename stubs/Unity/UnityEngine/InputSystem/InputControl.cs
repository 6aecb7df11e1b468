// Stand-in for Unity's Input System InputControl (UnityEngine.InputSystem); not the engine.
using System;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal float value;

        internal InputControl(string relativePath, string displayName, string layout)
        {
            this.relativePath = relativePath;
            name = relativePath?.Substring(relativePath.LastIndexOf('/') + 1);
            this.displayName = displayName;
            this.layout = layout;
        }

        /// <summary>Path below the device, e.g. "leftStick/x".</summary>
        internal string relativePath { get; }

        public string name { get; internal set; }

        public string displayName { get; internal set; }

        public string layout { get; internal set; }

        public InputDevice device { get; internal set; }

        /// <summary>"/" + device name + "/" + path below the device, e.g. "/Gamepad/leftStick/x".</summary>
        public string path => ReferenceEquals(device, this) ? "/" + name : device.path + "/" + relativePath;

        public float ReadValue() => value;

        /// <summary>How far the control is actuated: the value's absolute value.</summary>
        public float magnitude => Math.Abs(value);

        public override string ToString() => layout + ":" + path;
    }
}
