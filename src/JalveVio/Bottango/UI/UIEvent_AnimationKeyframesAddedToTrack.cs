/*
 * Event data for keyframes added to a track: the track and the added keyframes, both set once in
 * the constructor.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationKeyframesAddedToTrack : BaseEvent
    {
        public BotAnimationTrack animationTrack { get; private set; }
        public List<BotKeyframe> keyframesAdded { get; private set; }

        public UIEvent_AnimationKeyframesAddedToTrack(BotAnimationTrack animationTrack, List<BotKeyframe> keyframesAdded)
        {
            this.animationTrack = animationTrack;
            this.keyframesAdded = keyframesAdded;
        }
    }
}
