/*
 * Records one reordering of a clip's tracks for undo. oldOrder is whatever the clip holds at
 * construction, so this must be made before the clip is reordered. Apply and Revert both refill
 * the same list and send UIEvent_AnimationTracksIndexesChanged.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Core.Events;
    using UI;

    /// <summary>
    /// A new order of a clip's tracks. Revert restores the order the clip had when this was made.
    /// </summary>
    public class AnimationTracksIndexesChangedCommandState : ICommandState
    {
        private readonly BotAnimationClip clip;
        private readonly List<BotAnimationTrack> oldOrder;
        private readonly List<BotAnimationTrack> newOrder;

        public AnimationTracksIndexesChangedCommandState(BotAnimationClip clip, List<BotAnimationTrack> newOrder)
        {
            this.clip = clip;
            oldOrder = new List<BotAnimationTrack>(clip.animationTracks);
            // Copied so that later edits to the caller's list do not alter what Apply sets.
            this.newOrder = new List<BotAnimationTrack>(newOrder);
        }

        public void Apply()
        {
            SetOrder(newOrder);
        }

        public void Revert()
        {
            SetOrder(oldOrder);
        }

        private void SetOrder(List<BotAnimationTrack> order)
        {
            // The list is refilled in place rather than replaced, so any holder of the clip's list
            // sees the new order.
            clip.animationTracks.Clear();
            clip.animationTracks.AddRange(order);
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTracksIndexesChanged());
        }
    }
}
