// Stand-in for Unity's KeyCode (UnityEngine); not the engine.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightCommand = 309,
        LeftCommand = 310,
    }
}
