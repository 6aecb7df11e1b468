// Stand-in for Unity's Time (UnityEngine); not the engine.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Seconds the current frame covers; the host may also set it directly.</summary>
        public static float deltaTime { get; set; }
    }
}
