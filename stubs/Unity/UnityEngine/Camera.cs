// Stand-in for Unity's Camera (UnityEngine); not the engine.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
