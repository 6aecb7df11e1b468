/*
 * Reports a change to a selection of animation tracks as three separate lists: the tracks added,
 * the tracks removed, and the full resulting selection. The lists are stored as passed, not
 * copied.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;

    public class UIEvent_SoloTrackSelectionChanged : BaseEvent
    {
        public List<BotAnimationTrack> addedTracks { get; private set; }
        public List<BotAnimationTrack> removedTracks { get; private set; }
        public List<BotAnimationTrack> currentTracks { get; private set; }

        public UIEvent_SoloTrackSelectionChanged(List<BotAnimationTrack> addedTracks, List<BotAnimationTrack> removedTracks, List<BotAnimationTrack> currentTracks)
        {
            this.addedTracks = addedTracks;
            this.removedTracks = removedTracks;
            this.currentTracks = currentTracks;
        }
    }
}
