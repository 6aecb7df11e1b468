// Stand-in for Unity's Quaternion (UnityEngine); not the engine.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };
    }
}
