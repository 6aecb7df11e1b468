namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using UnityEngine;

    /// <summary>
    /// Gives each track of a clip a colour set by its place in the clip, cycling through the sets.
    /// </summary>
    public class AnimationTrackColors : MonoBehaviour
    {
        [SerializeField] private List<TrackColors> trackColors = new List<TrackColors>();

        public TrackColors GetTrackColorsForTrack(BotAnimationTrack track)
        {
            return trackColors[track.parentClip.animationTracks.IndexOf(track) % trackColors.Count];
        }
    }
}
