/*
 * Sends the removed animation tracks as one list. The event keeps the caller's list reference, so
 * later changes to that list show through.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;

    public class UIEvent_AnimationTracksRemoved : BaseEvent
    {
        public List<BotAnimationTrack> animationTracks { get; private set; }

        public UIEvent_AnimationTracksRemoved(List<BotAnimationTrack> animationTracks)
        {
            this.animationTracks = animationTracks;
        }
    }
}
