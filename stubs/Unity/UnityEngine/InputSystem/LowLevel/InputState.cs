// Stand-in for Unity's Input System InputState (UnityEngine.InputSystem.LowLevel); not the engine.
using System;

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        /// <summary>Sets the control's value, then lets any running rebinding operation see it.</summary>
        public static void Change(InputControl control, float value)
        {
            if (control is null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            control.value = value;
            InputActionRebindingExtensions.RebindingOperation.OnControlChanged(control);
        }
    }
}
