// Stand-in for Unity's Input System InputAction (UnityEngine.InputSystem); not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>An action bound to a control path; reads the control that the path names among the connected devices.</summary>
    public sealed class InputAction : IDisposable
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            if (!string.IsNullOrEmpty(binding))
            {
                bindingList.Add(new InputBinding { path = binding });
            }
        }

        public string name { get; }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList.ToArray());

        /// <summary>The connected devices' controls named by the bindings' effective paths, resolved at each read.</summary>
        public ReadOnlyArray<InputControl> controls => new ReadOnlyArray<InputControl>(
            bindingList.SelectMany(binding => InputSystem.devices.SelectMany(device => device.allControls)
                .Where(control => InputControlPath.Matches(binding.effectivePath, control))).Distinct().ToArray());

        public bool enabled { get; private set; }

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        public void Dispose() => enabled = false;

        /// <summary>The first resolved control's value while enabled, else default; only float is supported.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            InputControl control = controls.FirstOrDefault();
            if (!enabled || control == null)
            {
                return default;
            }
            if (typeof(TValue) != typeof(float))
            {
                throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from control '" + control.path + "' (float)");
            }
            return (TValue)(object)control.ReadValue();
        }
    }
}
