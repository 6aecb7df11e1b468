// Stand-in for Unity's Input System InputBinding (UnityEngine.InputSystem); not the engine.
namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string path { get; set; }

        public string overridePath { get; set; }

        /// <summary>overridePath when there is one, else path.</summary>
        public string effectivePath => overridePath ?? path;
    }
}
