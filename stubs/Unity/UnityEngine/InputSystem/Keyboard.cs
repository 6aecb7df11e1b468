// Stand-in for Unity's Input System Keyboard (UnityEngine.InputSystem); not the engine.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>Keys a to z, space, leftArrow, rightArrow, upArrow and downArrow, e.g. keyboard["a"].</summary>
    public class Keyboard : InputDevice
    {
        public Keyboard()
        {
            for (char letter = 'a'; letter <= 'z'; letter++)
            {
                AddControl(new KeyControl(letter.ToString(), char.ToUpperInvariant(letter).ToString()));
            }
            spaceKey = AddControl(new KeyControl("space", "Space"));
            foreach (string arrow in new[] { "left", "right", "up", "down" })
            {
                AddControl(new KeyControl(arrow + "Arrow", char.ToUpperInvariant(arrow[0]) + arrow.Substring(1) + " Arrow"));
            }
        }

        public KeyControl spaceKey { get; }
    }
}
