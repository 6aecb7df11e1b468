/*
 * Event data for keyframes removed from a track: the track and the removed keyframes, with the
 * list kept as given, not copied.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationKeyframesRemovedFromTrack : BaseEvent
    {
        public BotAnimationTrack animationTrack { get; private set; }
        public List<BotKeyframe> keyframesRemoved { get; private set; }

        public UIEvent_AnimationKeyframesRemovedFromTrack(BotAnimationTrack animationTrack, List<BotKeyframe> keyframesRemoved)
        {
            this.animationTrack = animationTrack;
            this.keyframesRemoved = keyframesRemoved;
        }
    }
}
