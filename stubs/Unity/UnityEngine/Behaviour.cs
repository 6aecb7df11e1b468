// Stand-in for Unity's Behaviour (UnityEngine); not the engine.
namespace UnityEngine
{
    public class Behaviour : Component
    {
    }
}
