// Stand-in for Unity's Input System InputDevice (UnityEngine.InputSystem); not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        private readonly List<InputControl> controls = new List<InputControl>();

        public InputDevice()
            : base(null, null, null)
        {
            name = displayName = layout = GetType().Name;
            device = this;
        }

        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(controls.ToArray());

        /// <summary>The control at a path below the device, e.g. device["leftTrigger"] or device["leftStick/x"].</summary>
        public InputControl this[string path] => controls.Find(control => string.Equals(control.relativePath, path, StringComparison.OrdinalIgnoreCase))
            ?? throw new KeyNotFoundException("Cannot find control '" + path + "' on device '" + name + "'");

        internal T AddControl<T>(T control) where T : InputControl
        {
            control.device = this;
            controls.Add(control);
            return control;
        }
    }
}
