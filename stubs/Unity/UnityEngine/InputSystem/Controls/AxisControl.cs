// Stand-in for Unity's Input System AxisControl (UnityEngine.InputSystem.Controls); not the engine.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl
    {
        internal AxisControl(string relativePath, string displayName, float minValue = -1f, string layout = "Axis")
            : base(relativePath, displayName, layout)
        {
            this.minValue = minValue;
        }

        public float minValue { get; }
    }
}
