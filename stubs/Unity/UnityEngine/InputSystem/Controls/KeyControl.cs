// Stand-in for Unity's Input System KeyControl (UnityEngine.InputSystem.Controls); not the engine.
namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl : ButtonControl
    {
        internal KeyControl(string relativePath, string displayName)
            : base(relativePath, displayName, "Key")
        {
        }
    }
}
