// Stand-in host for the Unity player loop (UnityEngine); not the engine.
using System.Linq;

namespace UnityEngine
{
    /// <summary>Not Unity API: the host's entry point, in place of the engine's player loop.</summary>
    public static class StandInHost
    {
        /// <summary>Sets Time.deltaTime, sends Start once to every MonoBehaviour that is active in the hierarchy and
        /// has not started, then Update to every such MonoBehaviour, in the order they were attached.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in GameObject.liveComponents.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed && !behaviour.dying && behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Messages.Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in GameObject.liveComponents.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed && !behaviour.dying && behaviour.live)
                {
                    Messages.Send(behaviour, "Update");
                }
            }
        }
    }
}
