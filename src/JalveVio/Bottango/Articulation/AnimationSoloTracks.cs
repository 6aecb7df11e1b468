/*
 * Keeps the list of soloed tracks and reports each change through EventsManager. SetSoloed adds or
 * removes one track, and Clear removes them all. Both return without an event when nothing would
 * change, and every event carries a copy of the list after the change.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Core.Events;
    using UI;

    /// <summary>
    /// The soloed tracks. Each change sends UIEvent_SoloTrackSelectionChanged with the tracks
    /// added, removed and now soloed.
    /// </summary>
    public class AnimationSoloTracks
    {
        public List<BotAnimationTrack> soloedTracks { get; private set; } = new List<BotAnimationTrack>();

        public void SetSoloed(BotAnimationTrack track, bool soloed)
        {
            // True when the track is already in the requested state. Returning here avoids a
            // needless event and keeps duplicates out of the list.
            if (soloedTracks.Contains(track) == soloed)
            {
                return;
            }
            List<BotAnimationTrack> changed = new List<BotAnimationTrack>() { track };
            if (soloed)
            {
                soloedTracks.Add(track);
                SendChanged(changed, new List<BotAnimationTrack>());
            }
            else
            {
                soloedTracks.Remove(track);
                SendChanged(new List<BotAnimationTrack>(), changed);
            }
        }

        public void Clear()
        {
            if (soloedTracks.Count == 0)
            {
                return;
            }
            // The copy is taken before Clear, or the removed set would be empty.
            List<BotAnimationTrack> removed = new List<BotAnimationTrack>(soloedTracks);
            soloedTracks.Clear();
            SendChanged(new List<BotAnimationTrack>(), removed);
        }

        private void SendChanged(List<BotAnimationTrack> added, List<BotAnimationTrack> removed)
        {
            // A snapshot is sent so that receivers do not see later changes to the list.
            EventsManager.Instance.SendEvent(new UIEvent_SoloTrackSelectionChanged(added, removed, new List<BotAnimationTrack>(soloedTracks)));
        }
    }
}
