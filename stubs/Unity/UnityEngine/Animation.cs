// Stand-in for Unity's legacy Animation (UnityEngine); not the engine.
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }

        /// <summary>Plays the clip at once: nothing moves, but each event, in time order, calls functionName(stringParameter)
        /// or functionName() on every component of this GameObject, as SendMessage does. False without a clip.</summary>
        public bool Play()
        {
            if (clip is null)
            {
                return false;
            }
            foreach (AnimationEvent animationEvent in clip.events.OrderBy(animationEvent => animationEvent.time))
            {
                if (!Messages.SendToAll(gameObject, animationEvent.functionName, animationEvent.stringParameter))
                {
                    Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + animationEvent.functionName + "' has no receiver! Are you missing a component?");
                }
            }
            return true;
        }
    }
}
