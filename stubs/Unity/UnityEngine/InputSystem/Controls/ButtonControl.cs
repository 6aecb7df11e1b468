// Stand-in for Unity's Input System ButtonControl (UnityEngine.InputSystem.Controls); not the engine.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button: a value from 0 to 1.</summary>
    public class ButtonControl : AxisControl
    {
        internal ButtonControl(string relativePath, string displayName, string layout = "Button")
            : base(relativePath, displayName, 0f, layout)
        {
        }
    }
}
