// Stand-in for Unity's Sprite (UnityEngine); not the engine.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
