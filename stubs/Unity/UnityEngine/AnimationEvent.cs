// Stand-in for Unity's AnimationEvent (UnityEngine); not the engine.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }

        public string stringParameter { get; set; }

        public float time { get; set; }
    }
}
