/*
 * Carries one animation track and whether it is now expanded, sent through the EventsManager; both
 * properties are set only by the constructor.
 */
namespace JalveVio.Bottango.UI
{
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationTrackExpansionChanged : BaseEvent
    {
        public BotAnimationTrack targetTrack { get; private set; }
        public bool isExpanded { get; private set; }

        public UIEvent_AnimationTrackExpansionChanged(BotAnimationTrack targetTrack, bool isExpanded)
        {
            this.targetTrack = targetTrack;
            this.isExpanded = isExpanded;
        }
    }
}
