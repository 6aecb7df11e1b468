// Stand-in for Unity's Input System AxisControl (UnityEngine.InputSystem.Controls); not the engine.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl
    {
        internal AxisControl(string relativePath, string displayName, float minValue = -1f, float maxValue = 1f, string layout = "Axis")
            : base(relativePath, displayName, layout)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public float minValue { get; }

        public float maxValue { get; }
    }
}
