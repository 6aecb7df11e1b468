/*
 * Event naming a track whose keyframes changed; it carries only that track.
 */
namespace JalveVio.Bottango.UI
{
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationKeyframesChanged : BaseEvent
    {
        public BotAnimationTrack animationTrack { get; private set; }

        public UIEvent_AnimationKeyframesChanged(BotAnimationTrack animationTrack)
        {
            this.animationTrack = animationTrack;
        }
    }
}
