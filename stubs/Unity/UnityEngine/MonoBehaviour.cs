// Stand-in for Unity's MonoBehaviour (UnityEngine); not the engine.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
