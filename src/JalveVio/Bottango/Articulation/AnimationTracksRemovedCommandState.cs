namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Core.Events;
    using UI;

    /// <summary>
    /// Tracks taken out of their clip. Revert puts each back at the place it had.
    /// </summary>
    public class AnimationTracksRemovedCommandState : ICommandState
    {
        private readonly List<BotAnimationTrack> tracks;
        private readonly List<int> indexes = new List<int>();

        public AnimationTracksRemovedCommandState(List<BotAnimationTrack> tracks)
        {
            // Kept in clip order, so reinserting them front to back restores every index.
            this.tracks = new List<BotAnimationTrack>(tracks);
            this.tracks.Sort((a, b) => a.parentClip.animationTracks.IndexOf(a).CompareTo(b.parentClip.animationTracks.IndexOf(b)));
            foreach (BotAnimationTrack track in this.tracks)
            {
                indexes.Add(track.parentClip.animationTracks.IndexOf(track));
            }
        }

        public void Apply()
        {
            foreach (BotAnimationTrack track in tracks)
            {
                track.parentClip.animationTracks.Remove(track);
            }
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTracksRemoved(new List<BotAnimationTrack>(tracks)));
        }

        public void Revert()
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].parentClip.animationTracks.Insert(indexes[i], tracks[i]);
                EventsManager.Instance.SendEvent(new UIEvent_AnimationTrackCreated(tracks[i]));
            }
        }
    }
}
