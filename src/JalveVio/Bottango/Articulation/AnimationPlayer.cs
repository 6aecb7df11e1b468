namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Plays the selected clip; its record area is the selected clip's. While it records with a
    /// control scheme, the mapped parts follow their input when stopped, and each playback records
    /// them into the record area.
    /// </summary>
    public class AnimationPlayer
    {
        private readonly AnimationManager animationManager;
        private ControlScheme recordingControlScheme;
        private AnimationRecorder recorder;
        private int lastExpressedFrame;

        public bool playing { get; private set; }
        public float playtimeInSeconds { get; private set; }

        public AnimationPlayer(AnimationManager animationManager)
        {
            this.animationManager = animationManager;
        }

        public int RecordAreaStart => animationManager.selectedAnimationClip.recordAreaStart;
        public int RecordAreaEnd => animationManager.selectedAnimationClip.recordAreaEnd;

        /// <summary>
        /// Records with the scheme from now on; null stops recording.
        /// </summary>
        public void SetRecordingControlScheme(ControlScheme controlScheme)
        {
            recordingControlScheme = controlScheme;
            recorder = controlScheme == null ? null : new AnimationRecorder(0, controlScheme);
        }

        /// <summary>
        /// Plays from the selected frame. When recording, the take starts there or at the record
        /// area's start, whichever is later.
        /// </summary>
        public void Play()
        {
            playtimeInSeconds = (float)animationManager.SelectedFrame / (float)animationManager.selectedAnimationClip.FPS;
            lastExpressedFrame = animationManager.SelectedFrame - 1;
            if (recordingControlScheme != null)
            {
                recorder = new AnimationRecorder(Mathf.Max(animationManager.SelectedFrame, RecordAreaStart), recordingControlScheme);
            }
            playing = true;
        }

        /// <summary>
        /// Stops playback; a take being recorded becomes keyframes, a rehearsal leaves none.
        /// </summary>
        public void Stop()
        {
            if (!playing)
            {
                return;
            }
            playing = false;
            if (recorder != null && recordingControlScheme.captureBehavior != ControlScheme.CaptureBehavior.Rehersal)
            {
                recorder.PlayEnded();
            }
        }

        /// <summary>
        /// Called once a frame by StudioStartup. Playing, it expresses the clip at the
        /// playtime (the recorder then moves the parts it records), and advances by the frame's
        /// time up to the clip's end, or the record area's end when recording, where it stops.
        /// </summary>
        public void Update()
        {
            if (!playing)
            {
                if (recorder != null)
                {
                    recorder.UpdateWhilePracticing();
                }
                return;
            }
            BotAnimationClip clip = animationManager.selectedAnimationClip;
            List<IAnimatableDriverTarget> targets = clip.GetTargetsForPlaytime(playtimeInSeconds).FindAll(target => !(target is TriggerDriverTarget));
            // Each trigger fires once, on every frame passed since the last update.
            int frame = Mathf.RoundToInt(playtimeInSeconds * clip.FPS);
            for (int passedFrame = lastExpressedFrame + 1; passedFrame <= frame; passedFrame++)
            {
                foreach (BotAnimationTrack track in clip.animationTracks.FindAll(track => track is TriggerAnimationTrack))
                {
                    IAnimatableDriverTarget trigger = track.GetTargetForPlaytime((float)passedFrame / clip.FPS);
                    if (trigger != null)
                    {
                        targets.Add(trigger);
                    }
                }
            }
            lastExpressedFrame = frame;
            Jogger.JogParams jogParams = new Jogger.JogParams(targets);
            jogParams.instant = true;
            jogParams.mergeType = MovementManager.MergeType.MergeNewCurvesIntoExistingSequence;
            Jogger.SendJog(jogParams);
            if (recorder != null)
            {
                recorder.UpdateWhileAnimating(playtimeInSeconds);
            }
            float endTimeInSeconds = (float)(recorder != null ? RecordAreaEnd : clip.durationInFrames) / (float)clip.FPS;
            if (playtimeInSeconds >= endTimeInSeconds)
            {
                Stop();
                return;
            }
            playtimeInSeconds = Mathf.Min(playtimeInSeconds + Time.deltaTime, endTimeInSeconds);
        }
    }
}
