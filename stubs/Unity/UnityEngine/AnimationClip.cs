// Stand-in for Unity's AnimationClip (UnityEngine); not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This stub keeps only animation events, with no curves or length, unlike Unity's
    /// AnimationClip.
    /// </summary>
    public class AnimationClip : Object
    {
        private List<AnimationEvent> eventList = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set => eventList = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
        }

        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
    }
}
