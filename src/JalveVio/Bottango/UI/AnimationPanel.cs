/*
 * Drives the panel's keyframe views and master keyframe row from the clip AnimationManager holds
 * as selected. Awake configures and draws each keyframe view, gives the master row a copy of the
 * selected clip's tracks, and then subscribes to events. The Unity enable, disable and destroy
 * callbacks are passed on to each keyframe view. SelectAnimationClip and the track events keep the
 * views in step: every keyframe view gets created and removed tracks, while the master row adds
 * only tracks of the selected clip.
 */
namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using Core.Events;
    using UnityEngine;

    /// <summary>
    /// The animation panel: configures its keyframe views and master keyframe row, wakes and puts
    /// them to sleep with itself, and tells them when the selected clip or its tracks change.
    /// </summary>
    public class AnimationPanel : MonoBehaviour, IEventResponder
    {
        [SerializeField] private List<AnimationKeyframesView> keyframesViews = new List<AnimationKeyframesView>();
        [SerializeField] private AnimationMasterKeyframesView masterKeyframesView;

        private void Awake()
        {
            foreach (AnimationKeyframesView keyframesView in keyframesViews)
            {
                keyframesView.Configure();
                keyframesView.DrawSelectedAnimation();
            }
            // With no clip selected GetSelectedClipTracks gives an empty list, so the master row
            // can be configured before any clip is chosen.
            masterKeyframesView.Configure(GetSelectedClipTracks());
            EventsManager.Instance.RegisterResponder(this, true);
        }

        private void OnEnable()
        {
            keyframesViews.ForEach(keyframesView => keyframesView.HandleSetActive());
        }

        private void OnDisable()
        {
            keyframesViews.ForEach(keyframesView => keyframesView.HandleSetInactive());
        }

        private void OnDestroy()
        {
            keyframesViews.ForEach(keyframesView => keyframesView.HandleDestroy());
            // The events manager can be null by this point, so deregistering is guarded.
            if (EventsManager.Instance != null)
            {
                EventsManager.Instance.RegisterResponder(this, false);
            }
        }

        /// <summary>
        /// Makes the clip the selected one and draws it afresh.
        /// </summary>
        public void SelectAnimationClip(BotAnimationClip clip)
        {
            // Solo tracks are cleared before the clip is switched, so none stay set across the
            // switch.
            AnimationManager.Instance.soloTracks.Clear();
            AnimationManager.Instance.selectedAnimationClip = clip;
            foreach (AnimationKeyframesView keyframesView in keyframesViews)
            {
                // Each view is reset and then drawn again for the new clip.
                keyframesView.Reset();
                keyframesView.DrawSelectedAnimation();
            }
            masterKeyframesView.SetTracks(GetSelectedClipTracks());
        }

        public void HandleEvent(BaseEvent baseEvent)
        {
            if (baseEvent is UIEvent_AnimationTrackCreated trackCreated)
            {
                keyframesViews.ForEach(keyframesView => keyframesView.HandleTrackAdded(trackCreated.animationTrack));
                if (trackCreated.animationTrack.parentClip == AnimationManager.Instance.selectedAnimationClip)
                {
                    masterKeyframesView.AddTrack(trackCreated.animationTrack);
                }
            }
            else if (baseEvent is UIEvent_AnimationTracksRemoved tracksRemoved)
            {
                keyframesViews.ForEach(keyframesView => keyframesView.HandleTracksRemoved(tracksRemoved.animationTracks));
                // Removed tracks go to the master row without a check of which clip they belong
                // to.
                masterKeyframesView.RemoveTracks(tracksRemoved.animationTracks);
            }
            else if (baseEvent is UIEvent_AnimationTracksIndexesChanged)
            {
                keyframesViews.ForEach(keyframesView => keyframesView.HandleTracksIndexesChanged());
            }
        }

        private List<BotAnimationTrack> GetSelectedClipTracks()
        {
            BotAnimationClip clip = AnimationManager.Instance.selectedAnimationClip;
            // A copy, so later changes to the clip's track list do not change the list handed to
            // the master row.
            return clip == null ? new List<BotAnimationTrack>() : new List<BotAnimationTrack>(clip.animationTracks);
        }
    }
}
