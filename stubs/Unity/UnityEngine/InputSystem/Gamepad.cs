// Stand-in for Unity's Input System Gamepad (UnityEngine.InputSystem); not the engine.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>Sticks leftStick/x, leftStick/y, rightStick/x, rightStick/y (-1 to 1), analog triggers (0 to 1), buttons.</summary>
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
            leftTrigger = AddControl(new AxisControl("leftTrigger", "Left Trigger", 0f, 1f));
            rightTrigger = AddControl(new AxisControl("rightTrigger", "Right Trigger", 0f, 1f));
            buttonSouth = AddControl(new ButtonControl("buttonSouth", "Button South"));
            buttonNorth = AddControl(new ButtonControl("buttonNorth", "Button North"));
            buttonEast = AddControl(new ButtonControl("buttonEast", "Button East"));
            buttonWest = AddControl(new ButtonControl("buttonWest", "Button West"));
            leftShoulder = AddControl(new ButtonControl("leftShoulder", "Left Shoulder"));
            rightShoulder = AddControl(new ButtonControl("rightShoulder", "Right Shoulder"));
            startButton = AddControl(new ButtonControl("start", "Start"));
            selectButton = AddControl(new ButtonControl("select", "Select"));
        }

        public AxisControl leftTrigger { get; }

        public AxisControl rightTrigger { get; }

        public ButtonControl buttonSouth { get; }

        public ButtonControl buttonNorth { get; }

        public ButtonControl buttonEast { get; }

        public ButtonControl buttonWest { get; }

        public ButtonControl leftShoulder { get; }

        public ButtonControl rightShoulder { get; }

        public ButtonControl startButton { get; }

        public ButtonControl selectButton { get; }
    }
}
