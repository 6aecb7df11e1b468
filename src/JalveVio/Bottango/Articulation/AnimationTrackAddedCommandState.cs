namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Core.Events;
    using UI;

    /// <summary>
    /// A track added to its clip. Made once the track is in the clip: undo takes it out, redo puts
    /// it back at its place.
    /// </summary>
    public class AnimationTrackAddedCommandState : ICommandState
    {
        private readonly BotAnimationTrack track;
        private readonly int index;

        public AnimationTrackAddedCommandState(BotAnimationTrack track)
        {
            this.track = track;
            index = track.parentClip.animationTracks.IndexOf(track);
        }

        public void Apply()
        {
            track.parentClip.animationTracks.Insert(index, track);
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTrackCreated(track));
        }

        public void Revert()
        {
            track.parentClip.RemoveTrack(track);
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTracksRemoved(new List<BotAnimationTrack>() { track }));
        }
    }
}
