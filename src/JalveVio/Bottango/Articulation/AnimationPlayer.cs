namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Plays the selected clip; its record area is the selected clip's. While it records with a
    /// control scheme, the parts its recorder names follow their input when stopped (a soloed map's
    /// part alone, when one is soloed), and each playback that starts before the record area's end
    /// records them into the record area.
    /// </summary>
    public class AnimationPlayer
    {
        private readonly AnimationManager animationManager;
        private ControlScheme recordingControlScheme;
        private AnimationRecorder recorder;
        private AnimationRecorder soloRecorder;
        private AnimationRecorder take;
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
        /// Records with the scheme from now on; null stops recording. A soloed map is practised
        /// alone while stopped.
        /// </summary>
        public void SetRecordingControlScheme(ControlScheme controlScheme, ILiveControlMap soloedMap = null)
        {
            recordingControlScheme = controlScheme;
            recorder = controlScheme == null ? null : new AnimationRecorder(0, controlScheme);
            soloRecorder = soloedMap == null ? null : new AnimationRecorder(soloedMap, controlScheme);
        }

        /// <summary>
        /// Plays from the selected frame. When recording, the take starts there or at the record
        /// area's start, whichever is later; from the record area's end on, there is no take.
        /// </summary>
        public void Play()
        {
            playtimeInSeconds = (float)animationManager.SelectedFrame / animationManager.selectedAnimationClip.FPS;
            lastExpressedFrame = animationManager.SelectedFrame - 1;
            take = null;
            if (recordingControlScheme != null && animationManager.SelectedFrame < RecordAreaEnd)
            {
                take = new AnimationRecorder(Mathf.Max(animationManager.SelectedFrame, RecordAreaStart), recordingControlScheme);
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
            if (take != null && recordingControlScheme.captureBehavior != ControlScheme.CaptureBehavior.Rehersal)
            {
                take.PlayEnded();
            }
        }

        /// <summary>
        /// Called once a frame by StudioStartup. Stopped, it jogs the soloed map's part, or else the
        /// parts that the recorder shows input for before playing. Playing, it expresses the clip at
        /// the playtime (the take then moves the parts it records), and advances by the frame's
        /// time up to the clip's end, where it stops.
        /// </summary>
        public void Update()
        {
            if (!playing)
            {
                if (soloRecorder != null)
                {
                    soloRecorder.UpdateWhilePracticing();
                }
                else if (recorder != null)
                {
                    List<IAnimatable> showingInput = recorder.GetAllAnimatablesThatShowInputBeforePlaying();
                    SendInstantJog(recorder.GetAllLiveDriverTargets().FindAll(target => showingInput.Contains(target.GetAnimatableDriver().GetAnimatable())));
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
            SendInstantJog(targets);
            if (take != null)
            {
                take.UpdateWhileAnimating(playtimeInSeconds);
            }
            float endTimeInSeconds = (float)clip.durationInFrames / clip.FPS;
            if (playtimeInSeconds >= endTimeInSeconds)
            {
                Stop();
                return;
            }
            playtimeInSeconds = Mathf.Min(playtimeInSeconds + Time.deltaTime, endTimeInSeconds);
        }

        private static void SendInstantJog(List<IAnimatableDriverTarget> targets)
        {
            Jogger.JogParams jogParams = new Jogger.JogParams(targets);
            jogParams.instant = true;
            jogParams.mergeType = MovementManager.MergeType.MergeNewCurvesIntoExistingSequence;
            Jogger.SendJog(jogParams);
        }
    }
}
