// Stand-in for Unity's Input System InputActionType (UnityEngine.InputSystem); not the engine.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
    }
}
