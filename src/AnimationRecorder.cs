/*
 * Records live control-map input while an animation clip plays and turns it into keyframes. The
 * constructor fixes which animatables get sample lists, sets up waiting for first input, and
 * computes the blend-in and blend-out windows. On each frame, UpdateWhileAnimating or
 * UpdateWhilePracticing gathers targets from the recording maps, blends them with existing
 * animation inside those windows, stores samples within the record area and sends the targets as
 * an instant jog. PlayEnded fits keyframes to the samples, inserts them between startFrame and the
 * last playtime, and registers a single undo step. The curve-filtering methods prepare existing
 * animation to play before and after the record area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using JalveVio.Core.Events;
using JalveVio.Bottango.UI;
using static LiveInputUtilities;
using JalveVio.Bottango.Articulation;

    public class AnimationRecorder
    {
        /// <summary>
        /// Tolerance handed to SamplesToKeyframesGenerator when fitting curves to the samples.
        /// </summary>
        const float CURVE_FIT_ERROR = 0.035f;

        /// <summary>
        /// Samples per animatable. The keys are fixed in the constructor, and PlayEnded processes
        /// exactly these keys.
        /// </summary>
        private Dictionary<IAnimatable, List<CurveGenerationSample>> samples;

        /// <summary>
        /// True only while SendJog runs, so an update that arrives during the jog sees it, clears
        /// it and returns without doing anything.
        /// </summary>
        private bool sleep;
        /// <summary>
        /// Set while capture waits for first input. No sampling or jogging happens until
        /// OnMapInputOccured clears it.
        /// </summary>
        private bool waitForInput;
        /// <summary>
        /// Frame where recorded keyframes begin; when capture starts on first input, it moves to
        /// the time of that input.
        /// </summary>
        private int startFrame;
        /// <summary>
        /// Last playtime seen. It is null while practicing, and readers then treat it as 0.
        /// </summary>
        private float? playtimeInSeconds;
        private ILiveControlMap soloedMap;
        /// <summary>
        /// Blend windows in seconds, stored as (start, end). Inside them, live input is mixed with
        /// the existing animation.
        /// </summary>
        private Vector2 blendIn;
        private Vector2 blendOut;
        private ControlScheme controlScheme;

        public AnimationRecorder(int startFrame, ControlScheme controlScheme)
        {
            this.startFrame = startFrame;
            this.controlScheme = controlScheme;
            samples = new Dictionary<IAnimatable, List<CurveGenerationSample>>();
            if(controlScheme != null)
            {
                //create our new samples entries
                foreach (IAnimatable animatable in GetRecordingAnimatables())
                {
                    // Sample lists are created up front; only these animatables are recorded.
                    samples.Add(animatable, new List<CurveGenerationSample>());
                }
            
                if (controlScheme.captureBehavior == ControlScheme.CaptureBehavior.OnFirstInput)
                {
                    waitForInput = true;
                    foreach (ILiveControlMap map in GetAllRecordingMaps())
                    {
                        map.BeginSignalOnInput(OnMapInputOccured);
                    }
                }
                if (controlScheme.blendInOut){
                    Vector2Int? blendTimes = controlScheme.GetBlendTime();
                    if (blendTimes != null)
                    {
                        // Start-on-first-input sets blend-in when the input comes; blend-out is set
                        // here for every capture behavior.
                        if (controlScheme.captureBehavior != ControlScheme.CaptureBehavior.OnFirstInput)
                        {
                            // Example at 30 FPS: startFrame 60 and a blend-in of 15 frames give a
                            // window from 2.0 to 2.5 seconds. A blend of 2 frames or fewer gives a
                            // zero-length window.
                            blendIn.x = (float)startFrame / AnimationManager.Instance.selectedAnimationClip.FPS;
                            if (blendTimes.GetValueOrDefault().x > 2)
                            {
                                blendIn.y = blendIn.x + (float)blendTimes.GetValueOrDefault().x / AnimationManager.Instance.selectedAnimationClip.FPS;
                            }
                            else
                            {
                                blendIn.y = blendIn.x;
                            }
                        }
                
                        // Blend-out ends at the record area end. With end frame 300, 30 FPS and 30
                        // blend frames, it spans 9 to 10 seconds.
                        blendOut.y = (float)AnimationManager.Instance.animationPlayer.RecordAreaEnd / AnimationManager.Instance.selectedAnimationClip.FPS;
                        if (blendTimes.GetValueOrDefault().y > 2)
                        {
                            blendOut.x = blendOut.y - (float)blendTimes.GetValueOrDefault().y / AnimationManager.Instance.selectedAnimationClip.FPS;
                        }
                        else
                        {
                            blendOut.x = blendOut.y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a single map. The base constructor still builds sample lists from the whole
        /// scheme, because soloedMap is not yet set while it runs.
        /// </summary>
        public AnimationRecorder(ILiveControlMap soloedMap, ControlScheme controlScheme) : this(0, controlScheme)
        {
            if (waitForInput)
            {
                // Only the soloed map waits for input, not every map of the scheme.
                foreach (ILiveControlMap map in GetAllRecordingMaps())
                {
                    map.EndSignalOnInput();
                }
                soloedMap.BeginSignalOnInput(OnMapInputOccured);
            }
            this.soloedMap = soloedMap;
        }


        /// <summary>
        /// Called by the first map that sees input. It stops signalling on all maps so it runs only
        /// once, then moves the start frame and the blend-in window to the current playtime.
        /// </summary>
        private void OnMapInputOccured()
        {
            foreach (ILiveControlMap map in GetAllRecordingMaps())
            {
                map.EndSignalOnInput();
            }
            // Example: input at 4.5 seconds and 30 FPS gives start frame 135. While practicing,
            // the playtime is null and the start frame becomes 0.
            startFrame = Mathf.RoundToInt(playtimeInSeconds.GetValueOrDefault() * AnimationManager.Instance.selectedAnimationClip.FPS);
            waitForInput = false;
            if (controlScheme.blendInOut)
            {
                Vector2Int? blendTimes = controlScheme.GetBlendTime();
                if (blendTimes != null)
                {
                    blendIn.x = playtimeInSeconds.GetValueOrDefault();
                    if (blendTimes.GetValueOrDefault().x > 2)
                    {
                        blendIn.y = blendIn.x + (float)blendTimes.GetValueOrDefault().x / AnimationManager.Instance.selectedAnimationClip.FPS;
                    }
                    else
                    {
                        blendIn.y = blendIn.x;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the animatables of the recording maps without duplicates, optionally adding
        /// each driver's sub-animatables and sibling animatables.
        /// </summary>
        private List<IAnimatable> GetRecordingAnimatables(bool includeSubanimatables = false, bool includeSiblings = false)
        {
            List<IAnimatable> animatables = new List<IAnimatable>();
            if (controlScheme != null)
            {
                foreach (ILiveControlMap map in GetAllRecordingMaps())
                {
                    if (!animatables.Contains(map.animatable))
                    {
                        animatables.Add(map.animatable);
                    }
                    if (includeSubanimatables)
                    {
                        foreach (IAnimatable subAnimatable in map.animatable.GetAnimatableDriver().GetAllSubAnimatables())
                        {
                            if (!animatables.Contains(subAnimatable))
                            {
                                animatables.Add(subAnimatable);
                            }
                        }
                    }
                    if (includeSiblings)
                    {
                        foreach (IAnimatable siblingAnimatable in map.animatable.GetAnimatableDriver().GetAllSiblingAnimatables())
                        {
                            if (!animatables.Contains(siblingAnimatable))
                            {
                                animatables.Add(siblingAnimatable);
                            }
                        }
                    }
                }
            }
            return animatables;
        }

        /// <summary>
        /// A soloed map records alone. Otherwise the scheme's maps are used, minus those whose
        /// device is disconnected and those the scheme reports as obscured.
        /// </summary>
        private List<ILiveControlMap> GetAllRecordingMaps()
        {
            List<ILiveControlMap> recordingMaps = new List<ILiveControlMap>();
            if(soloedMap != null)
            {
                recordingMaps.Add(soloedMap);
            }
            else
            {
                recordingMaps = controlScheme.GetControlMaps(false);
                List<ILiveControlMap> diconnectedMaps = new List<ILiveControlMap>();
                foreach (ILiveControlMap controlMap in recordingMaps)
                {
                    if (!controlMap.DeviceConnected)
                    {
                        diconnectedMaps.Add(controlMap);
                    }
                }

                List<ILiveControlMap> obscuredMaps = controlScheme.GetObscuredControlMaps();
                foreach (ILiveControlMap controlMap in diconnectedMaps)
                {
                    if (recordingMaps.Contains(controlMap))
                    {
                        recordingMaps.Remove(controlMap);
                    }
                }
                foreach (ILiveControlMap controlMap in obscuredMaps)
                {
                    if (recordingMaps.Contains(controlMap))
                    {
                        recordingMaps.Remove(controlMap);
                    }
                }
            }
            return recordingMaps;
        }

        /// <summary>
        /// ShowInput returns all recording animatables. With blending on, it returns only those
        /// with no existing track in the clip; otherwise it returns none.
        /// </summary>
        public List<IAnimatable> GetAllAnimatablesThatShowInputBeforePlaying()
        {
            List<IAnimatable> animatables = GetRecordingAnimatables();
            if (controlScheme.SchemePrePostRecordingBehavior == ControlScheme.PrePostRecordingBehavior.ShowInput)
            {
                return animatables;
            }
            if (controlScheme.blendInOut)
            {
                List<IAnimatable> blendableAnimatables = new List<IAnimatable>();
                foreach (IAnimatable animatable in animatables)
                {
                    if(AnimationManager.Instance.selectedAnimationClip.GetAnimationTrackForAnimatable(animatable) == null)
                    {
                        blendableAnimatables.Add(animatable);
                    }
                }
                return blendableAnimatables;
            }
            return new List<IAnimatable>();
        }

        /// <summary>
        /// Returns the clip curves to play before recording starts. Curves of animatables outside
        /// the recording set (which includes subs and siblings) pass unchanged. Curves of recording
        /// animatables are dropped unless the behavior is PlayAnimation; in that case, curves
        /// ending by the start time are kept, curves straddling it are trimmed to end there, and
        /// curves starting later are dropped.
        /// </summary>
        public List<IMovementCurve> GetAllNonRecordingCurves()
        {
            List<IMovementCurve> nonRecordingCurves = AnimationManager.Instance.selectedAnimationClip.GetAllCurves();
            if (controlScheme != null)
            {
                List<IMovementCurve> filteredCurves = new List<IMovementCurve>();
                List<IAnimatable> recordingAnimatables = GetRecordingAnimatables(true, true);
                // Start of recording in seconds, which is where pre-recording playback ends.
                float endTime = (float)startFrame / AnimationManager.Instance.selectedAnimationClip.FPS;
                foreach (IMovementCurve curve in nonRecordingCurves)
                {
                    if (recordingAnimatables.Contains(curve.GetAnimatableDriver().GetAnimatable()))
                    {
                        if (controlScheme.SchemePrePostRecordingBehavior == ControlScheme.PrePostRecordingBehavior.PlayAnimation)
                        {
                            if (curve.GetStartTimeInSeconds() < endTime && curve.GetStartTimeInSeconds() + curve.GetDurrationInSeconds() > endTime)
                            {
                                curve.Trim(curve.GetStartTimeInSeconds(), endTime, false);
                                filteredCurves.Add(curve);
                            }
                            else if (curve.GetStartTimeInSeconds() + curve.GetDurrationInSeconds() <= endTime)
                            {
                                filteredCurves.Add(curve);
                            }
                        }
                    }
                    else
                    {
                        filteredCurves.Add(curve);
                    }
                }
                nonRecordingCurves = filteredCurves;
            }
            return nonRecordingCurves;
        }

        /// <summary>
        /// Returns curves to play after the record area, with their times made relative to its end;
        /// ShowInput returns null.
        /// </summary>
        public List<IMovementCurve> GetAllPostRecordingMovementCurves(float workAreaEndTimeInSeconds)
        {
            if (controlScheme.SchemePrePostRecordingBehavior == ControlScheme.PrePostRecordingBehavior.ShowInput)
            {
                return null;
            }
            List<IMovementCurve> postRecordingCurves = AnimationManager.Instance.selectedAnimationClip.GetAllCurves();
            // When the work area ends before the clip does, only curves within 0 to the work area
            // end survive, trimmed to that end.
            if (workAreaEndTimeInSeconds * AnimationManager.Instance.selectedAnimationClip.FPS < AnimationManager.Instance.selectedAnimationClip.durationInFrames)
            {
                List<IMovementCurve> truncatedCurves = new List<IMovementCurve>();
                foreach (IMovementCurve curve in postRecordingCurves)
                {
                    if (curve.FallsInRange(0, workAreaEndTimeInSeconds))
                    {
                        curve.Trim(0.0f, workAreaEndTimeInSeconds, false);
                        truncatedCurves.Add(curve);
                    }
                }
                postRecordingCurves = truncatedCurves;
            }


            List<IMovementCurve> filteredCurves = new List<IMovementCurve>();
            List<IAnimatable> recordingAnimatables = GetRecordingAnimatables(true, true);
            foreach (IMovementCurve curve in postRecordingCurves)
            {
                // Only curves of recording animatables that reach past the record area end are
                // kept; those ending before it are dropped.
                if(recordingAnimatables.Contains(curve.GetAnimatableDriver().GetAnimatable()))
                {
                    float endTime = (float)AnimationManager.Instance.animationPlayer.RecordAreaEnd / AnimationManager.Instance.selectedAnimationClip.FPS;
                    float curveStart = curve.GetStartTimeInSeconds();
                    float curveEnd = curve.GetStartTimeInSeconds() + curve.GetDurrationInSeconds();
                    if (curveStart < endTime && curveEnd > endTime)
                    {
                        curve.Trim(endTime, curveEnd, true);
                        filteredCurves.Add(curve);
                    }
                    else if(curveStart >= endTime)
                    {
                        // Shifts later curves so the record area end becomes time zero. With the
                        // end at 10 seconds, a curve starting at 12 seconds moves to 2 seconds.
                        curve.OffsetStartTimeInMS((long)Math.Round(endTime * 1000f) * -1);
                        filteredCurves.Add(curve);
                    }
                }
            }
            return filteredCurves;
        }

        /// <summary>
        /// Jogs live targets without recording. Clearing the playtime means input arriving now
        /// starts capture at frame 0.
        /// </summary>
        public void UpdateWhilePracticing()
        {
            playtimeInSeconds = null;
            if (sleep)
            {
                sleep = false;
                return;
            }

            Jogger.JogParams jogParams = new Jogger.JogParams(GetAllLiveDriverTargets());
            jogParams.instant = true;
            jogParams.mergeType = MovementManager.MergeType.MergeNewCurvesIntoExistingSequence;
            // sleep brackets the jog, so an update re-entered from inside SendJog is skipped.
            sleep = true;
            Jogger.SendJog(jogParams);
            sleep = false;
        }

        public void UpdateWhileAnimating(float playtimeInSeconds)
        {
            this.playtimeInSeconds = playtimeInSeconds;
            if (sleep)
            {
                sleep = false;
                return;
            }
            bool recording = false;
            // The record area is checked in seconds: frames 60 to 300 at 30 FPS cover 2 to 10
            // seconds, with both ends included.
            if((playtimeInSeconds >= (float)AnimationManager.Instance.animationPlayer.RecordAreaStart / AnimationManager.Instance.selectedAnimationClip.FPS
                && playtimeInSeconds <= (float)AnimationManager.Instance.animationPlayer.RecordAreaEnd / AnimationManager.Instance.selectedAnimationClip.FPS))
            {
                recording = true;
            }

            // Outside the record area under PlayAnimation, the existing animation drives the
            // parts, so live input is ignored.
            if (!recording && controlScheme.SchemePrePostRecordingBehavior == ControlScheme.PrePostRecordingBehavior.PlayAnimation)
            {
                return;
            }

            List<IAnimatableDriverTarget> targets = GetAllLiveDriverTargets();
            // Nothing is jogged or sampled while waiting for first input, or when no map produced
            // a target.
            if (!waitForInput && targets.Count > 0)
            {
                // Samples are taken only inside the record area, without a soloed map and outside
                // rehearsal, but jogging happens in all of these cases.
                bool takeSamples = true;
                if(soloedMap != null)
                {
                    takeSamples = false;
                }
                if(!recording)
                {
                    takeSamples = false;
                }
                if (controlScheme.captureBehavior == ControlScheme.CaptureBehavior.Rehersal)
                {
                    takeSamples = false;
                }

                if (controlScheme.blendInOut)
                {
                    if ((playtimeInSeconds >= blendIn.x && playtimeInSeconds <= blendIn.y)
                        || (playtimeInSeconds >= blendOut.x && playtimeInSeconds <= blendOut.y))
                    {
                        List<IAnimatableDriverTarget> existingTargets = AnimationManager.Instance.selectedAnimationClip.GetTargetsForPlaytime(playtimeInSeconds);
                        List<IAnimatableDriverTarget> blendedTargets = new List<IAnimatableDriverTarget>();
                        foreach (IAnimatableDriverTarget recordingTarget in targets)
                        {
                            IAnimatableDriverTarget existingTarget = null;
                            foreach (IAnimatableDriverTarget candidate in existingTargets)
                            {
                                if(candidate.GetAnimatableDriver().GetAnimatable() == recordingTarget.GetAnimatableDriver().GetAnimatable())
                                {
                                    existingTarget = candidate;
                                    break;
                                }
                            }
                            if(existingTarget!=null)
                            {
                                float percentExisting = 0f;
                                if (playtimeInSeconds >= blendIn.x && playtimeInSeconds <= blendIn.y)
                                {
                                    // Across blend-in, weight moves from the existing animation to
                                    // live input: at 2.25 seconds in a 2.0 to 2.5 window, each
                                    // gets 0.5. Blend-out reverses this and reaches full existing
                                    // animation at its end. Where the two windows overlap,
                                    // blend-in takes precedence.
                                    percentExisting = Mathf.InverseLerp(blendIn.y, blendIn.x, playtimeInSeconds);
                                }
                                else
                                {
                                    percentExisting = Mathf.InverseLerp(blendOut.x, blendOut.y, playtimeInSeconds);
                                }

                                Dictionary<IAnimatableDriverTarget, float> targetsByWeight = new Dictionary<IAnimatableDriverTarget, float>();
                                targetsByWeight.Add(recordingTarget, 1f - percentExisting);
                                targetsByWeight.Add(existingTarget, percentExisting);
                                blendedTargets.Add(DriverTargetBlender.Blend(targetsByWeight));
                            }
                            else
                            {
                                // An animatable with no existing target at this time keeps the
                                // pure live target.
                                blendedTargets.Add(recordingTarget);
                            }
                        }
                        targets = new List<IAnimatableDriverTarget>();
                        targets.AddRange(blendedTargets);
                    }
                }

                // Samples store the blended targets, so the blend becomes part of the recording.
                if (takeSamples)
                {
                    foreach (IAnimatableDriverTarget target in targets)
                    {
                        // A map whose device connected after the recorder was made has no
                        // samples list; its part is jogged but not recorded.
                        if (samples.TryGetValue(target.GetAnimatableDriver().GetAnimatable(), out List<CurveGenerationSample> animatableSamples))
                        {
                            animatableSamples.Add(new CurveGenerationSample(playtimeInSeconds, target));
                        }
                    }
                }

               
                Jogger.JogParams jogParams = new Jogger.JogParams(targets);
                jogParams.instant = true;
                jogParams.mergeType = MovementManager.MergeType.MergeNewCurvesIntoExistingSequence;
                sleep = true;
                Jogger.SendJog(jogParams);
                sleep = false;
            }
        }

        /// <summary>
        /// Collects one target per recording map, skipping maps that return null, such as trigger
        /// axes that did not fire.
        /// </summary>
        public List<IAnimatableDriverTarget> GetAllLiveDriverTargets()
        {
            List<IAnimatableDriverTarget> driverTargets = new List<IAnimatableDriverTarget>();
            if(controlScheme != null || soloedMap != null)
            {
                foreach (ILiveControlMap map in GetAllRecordingMaps())
                {
                    IAnimatableDriverTarget driverTarget = map.GetTarget();
                    if (driverTarget != null){
                        driverTargets.Add(driverTarget);
                    }
                }
            }

            return driverTargets;
        }

        /// <summary>
        /// Finishes the take: stops any pending first-input signalling, then creates missing tracks
        /// and inserts fitted keyframes for every animatable given a samples list, even if its list
        /// stayed empty.
        /// </summary>
        public void PlayEnded()
        {
            if (waitForInput)
            {
                foreach (ILiveControlMap map in GetAllRecordingMaps())
                {
                    map.EndSignalOnInput();
                }
            }
            List<AnimationTrackAddedCommandState> newTrackCommandState = new List<AnimationTrackAddedCommandState>();
            List<MultipleCommandWrapper> recordKeyframeCommandStates = new List<MultipleCommandWrapper>();
            foreach (IAnimatable animatable in samples.Keys)
            {
                BotAnimationTrack track = AnimationManager.Instance.selectedAnimationClip.GetAnimationTrackForAnimatable(animatable);
                if (track == null)
                {
                    // A new track is added to the clip and announced at once, and its creation is
                    // recorded for undo.
                    track = animatable.CreateNewTrack(AnimationManager.Instance.selectedAnimationClip);
                    AnimationManager.Instance.selectedAnimationClip.AddTrack(track);
                    EventsManager.Instance.SendEvent(new UIEvent_AnimationTrackCreated(track));
                    newTrackCommandState.Add(new AnimationTrackAddedCommandState(track));
                }
                SamplesToKeyframesGenerator generator = new SamplesToKeyframesGenerator(samples[animatable], track, CURVE_FIT_ERROR);
                // The fitter can return keyframes for several tracks, and each track's keyframes
                // are inserted separately.
                Dictionary<BotAnimationTrack, List<BotKeyframe>> keyframeDic = generator.GenerateKeyframes();

                // The end frame is the last playtime rounded to a frame and capped at the record
                // area end. For example, 10.4 seconds at 30 FPS gives 312, which becomes 300 if
                // the area ends there.
                int endFrame = Mathf.RoundToInt(playtimeInSeconds.GetValueOrDefault() * AnimationManager.Instance.selectedAnimationClip.FPS);
                if(endFrame > AnimationManager.Instance.animationPlayer.RecordAreaEnd)
                {
                    endFrame = AnimationManager.Instance.animationPlayer.RecordAreaEnd;
                }

                foreach (BotAnimationTrack animTrack in keyframeDic.Keys)
                {
                    MultipleCommandWrapper commands = animTrack.InsertRecordedKeyframes(startFrame, endFrame, keyframeDic[animTrack]);
                    recordKeyframeCommandStates.Add(commands);
                }
            }

            // Track additions come before keyframe inserts inside the single undo step named Live
            // Input Recorded.
            List<ICommandState> allCommandStates = new List<ICommandState>();
            foreach (AnimationTrackAddedCommandState newTrack in newTrackCommandState)
            {
                allCommandStates.Add(newTrack);
            }
            foreach (MultipleCommandWrapper wrapper in recordKeyframeCommandStates)
            {
                allCommandStates.Add(wrapper);
            }

            MultipleCommandWrapper finalWrapper = new MultipleCommandWrapper(allCommandStates, "Live Input Recorded");
            StudioUndo.Instance.RegisterCommandState(finalWrapper);
        }
    }
