/*
 * Carries a newly created track; AnimationPanel hands it to every keyframe view.
 */
namespace JalveVio.Bottango.UI
{
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationTrackCreated : BaseEvent
    {
        public BotAnimationTrack animationTrack { get; private set; }

        public UIEvent_AnimationTrackCreated(BotAnimationTrack track)
        {
            this.animationTrack = track;
        }
    }
}
