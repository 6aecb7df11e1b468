/*
 * Tracks which track rows are expanded and turns track removal and reordering into undoable steps.
 * Each edit builds a command state, applies it at once and only then registers it with StudioUndo,
 * so the change is already live when it becomes undoable.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;
    using UnityEngine;

    /// <summary>
    /// The list of the selected clip's tracks: which rows are expanded, and removing and reordering
    /// tracks as undoable steps.
    /// </summary>
    public class AnimationTracksView : MonoBehaviour
    {
        private readonly List<BotAnimationTrack> expandedTracks = new List<BotAnimationTrack>();

        public List<BotAnimationTrack> GetExpandedTracks()
        {
            // Returns the live list, not a copy, so later SetTrackExpanded calls show up in it.
            return expandedTracks;
        }

        public void SetTrackExpanded(BotAnimationTrack track, bool isExpanded)
        {
            // Asking for the state a track already has returns early, with no relayout and no
            // event.
            if (expandedTracks.Contains(track) == isExpanded)
            {
                return;
            }
            if (isExpanded)
            {
                expandedTracks.Add(track);
            }
            else
            {
                expandedTracks.Remove(track);
            }
            // Row heights change, so the matched scroll lists lay out again.
            ScrollListMatcherOrchestrator.instance.ForceReevaluate(false);
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTrackExpansionChanged(track, isExpanded));
        }

        public void RemoveTracks(List<BotAnimationTrack> tracks)
        {
            AnimationTracksRemovedCommandState commandState = new AnimationTracksRemovedCommandState(tracks);
            commandState.Apply();
            StudioUndo.Instance.RegisterCommandState(commandState);
        }

        public void MoveTrack(BotAnimationTrack track, int newIndex)
        {
            List<BotAnimationTrack> newOrder = new List<BotAnimationTrack>(track.parentClip.animationTracks);
            // The track is removed before inserting, so newIndex counts positions in the list
            // without it. Example: with tracks [A, B, C], MoveTrack(A, 2) gives [B, C] and then
            // [B, C, A].
            newOrder.Remove(track);
            newOrder.Insert(newIndex, track);
            AnimationTracksIndexesChangedCommandState commandState = new AnimationTracksIndexesChangedCommandState(track.parentClip, newOrder);
            commandState.Apply();
            StudioUndo.Instance.RegisterCommandState(commandState);
        }
    }
}
