// Stand-in for Unity's Input System Gamepad (UnityEngine.InputSystem); not the engine.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>Sticks leftStick/x, leftStick/y, rightStick/x, rightStick/y (-1 to 1), analog triggers (0 to 1), buttonSouth.</summary>
    public class Gamepad : InputDevice
    {
        public Gamepad()
        {
            foreach (string stick in new[] { "left", "right" })
            {
                string title = char.ToUpperInvariant(stick[0]) + stick.Substring(1) + " Stick ";
                AddControl(new AxisControl(stick + "Stick/x", title + "X"));
                AddControl(new AxisControl(stick + "Stick/y", title + "Y"));
            }
            // Triggers are AxisControls here, while Unity's Gamepad gives leftTrigger and
            // rightTrigger as ButtonControls.
            leftTrigger = AddControl(new AxisControl("leftTrigger", "Left Trigger", 0f));
            rightTrigger = AddControl(new AxisControl("rightTrigger", "Right Trigger", 0f));
            buttonSouth = AddControl(new ButtonControl("buttonSouth", "Button South"));
        }

        public AxisControl leftTrigger { get; }

        public AxisControl rightTrigger { get; }

        public ButtonControl buttonSouth { get; }
    }
}
