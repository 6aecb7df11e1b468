/*
 * Records gamepad input into animation clips through the studio's AnimationPlayer. The constructor
 * starts a StudioStartup, selects a 96-frame clip, adds a Gamepad device to the input system and
 * binds an articulation joint's movement control map to it through a rebind. RecordTake then plays
 * the clip frame by frame with StandInHost.RunFrame, setting the left trigger from a function of
 * playtime. Tests read back the keyframes a take leaves, undo, blending at the record area's
 * edges, capture behaviours and device changes, then the SamplesToKeyframesGenerator and the
 * curves an AnimationRecorder reports around the record area. Dispose cancels any waiting rebind,
 * removes the pad and destroys the studio object.
 */
using System;
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

public class RecordingTests : IDisposable
{
    /// <summary>
    /// A power of two, so that playtimes add up to whole frames exactly.
    /// </summary>
    private const float FPS = 32f;
    private readonly StudioStartup studio;
    private readonly BotAnimationClip clip;
    private readonly AnimationPlayer player;
    private readonly ControlScheme scheme = new ControlScheme("Record");
    private readonly Gamepad pad;
    private readonly ArticulationJoint joint;

    public RecordingTests()
    {
        studio = new GameObject("Studio").AddComponent<StudioStartup>();
        // 96 frames at 32 per second make a 3-second clip; the record area, frames 32 to 64, spans
        // 1 s to 2 s.
        clip = new BotAnimationClip("Take", (int)FPS, 96);
        clip.recordAreaStart = 32;
        clip.recordAreaEnd = 64;
        AnimationManager.Instance.selectedAnimationClip = clip;
        player = AnimationManager.Instance.animationPlayer;
        pad = InputSystem.AddDevice<Gamepad>();
        joint = PartDepot.Instance.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        ControlMap_Movement map = (ControlMap_Movement)joint.CreateNewControlMap();
        scheme.RegisterControlMap(map);
        bool bound = false;
        // Pressing and releasing the trigger while the rebind waits finishes it and leaves the
        // trigger at 0 before any take.
        map.Rebind(() => bound = true);
        Trigger(1f);
        Trigger(0f);
        Assert.True(bound);
    }

    public void Dispose()
    {
        LiveInputUtilities.CancelActiveRebind();
        InputSystem.RemoveDevice(pad);
        UnityEngine.Object.Destroy(studio.gameObject);
    }

    private void Trigger(float value)
    {
        InputState.Change(pad.leftTrigger, value);
    }

    /// <summary>
    /// Plays a take from frame 0 in the studio's frames, setting the trigger from the playtime
    /// before each frame.
    /// </summary>
    private void RecordTake(Func<float, float> input)
    {
        player.SetRecordingControlScheme(scheme);
        player.Play();
        // Input is set from the playtime before each frame runs, so each frame sees the value for
        // the time it starts at.
        while (player.playing)
        {
            Trigger(input(player.playtimeInSeconds));
            // One frame of 1/32 s moves playtime by exactly one clip frame.
            StandInHost.RunFrame(1f / FPS);
        }
    }

    private MovementAnimationTrack TrackWith(IAnimatable animatable, params (int frame, float movement)[] keys)
    {
        MovementAnimationTrack track = new MovementAnimationTrack(animatable, clip);
        clip.AddTrack(track);
        track.AddKeyframes(new List<(int, float)>(keys).ConvertAll(key => (BotKeyframe)new MovementKeyframe(key.Item1, key.Item2)));
        return track;
    }

    private float MovementAt(BotAnimationTrack track, float frame)
    {
        // Converts a frame, fractional or whole, to seconds before asking the track for its
        // target.
        return (track.GetTargetForPlaytime(frame / FPS) as MovementDriverTarget).targetMovement;
    }

    private float JointMovement()
    {
        return (joint.GetAnimatableDriver().GetCurrentTarget() as MovementDriverTarget).targetMovement;
    }

    [Fact]
    public void Recording_KeyframesFollowTheInputOnANewTrack_AndOneUndoTakesThemAway()
    {
        scheme.blendInOut = false;
        Func<float, float> input = time => 0.5f + 0.4f * (float)Math.Sin(3f * time);

        RecordTake(input);

        // Recording made a new MovementAnimationTrack for the joint, with keys only from the
        // record area's first frame to its last.
        BotAnimationTrack track = clip.GetAnimationTrackForAnimatable(joint);
        Assert.IsType<MovementAnimationTrack>(track);
        Assert.Equal(32, track.keyframes[0].Frame);
        Assert.Equal(64, track.keyframes[track.keyframes.Count - 1].Frame);
        for (int frame = 32; frame <= 64; frame++)
        {
            // Every frame in the area stays within 0.036 of the input sampled at that frame's
            // time.
            Assert.InRange(MovementAt(track, frame) - input(frame / FPS), -0.036f, 0.036f);
        }
        // Once the take ends, the joint holds the input at 2 s, frame 64, the last recorded frame.
        Assert.Equal(input(2f), JointMovement(), 3);

        // A single undo removes both the new track and its keyframes.
        StudioUndo.Instance.Undo();

        Assert.Empty(clip.animationTracks);
        Assert.Empty(track.keyframes);

        // With the selected frame at the record area's end, a second take records no track.
        AnimationManager.Instance.SelectedFrame = 64;
        RecordTake(input);
        Assert.Empty(clip.animationTracks);
    }

    [Fact]
    public void Recording_BlendsFromAndBackToTheExistingMotionAtTheRecordAreaEdges()
    {
        clip.recordAreaEnd = 80;
        // Existing motion: a flat 0.2 across the whole clip, which the blends return to.
        BotAnimationTrack track = TrackWith(joint, (0, 0.2f), (96, 0.2f));

        RecordTake(time => 1f);

        // Blends of 15 frames, in over 32..47 and out over 65..80: a fifth in, 0.2 + 0.8 / 5.
        Assert.Equal(0.2f, MovementAt(track, 32), 2);
        Assert.Equal(0.36f, MovementAt(track, 35), 1);
        Assert.Equal(1f, MovementAt(track, 56), 2);
        Assert.Equal(0.36f, MovementAt(track, 77), 1);
        Assert.Equal(0.2f, MovementAt(track, 80), 2);
        // Past the record area the existing 0.2 is untouched, and the key at frame 96 survives the
        // take.
        Assert.Equal(0.2f, MovementAt(track, 90), 3);
        Assert.Equal(96, track.keyframes[track.keyframes.Count - 1].Frame);

        // Stopped, only the part without a track follows its input, then the soloed map's part alone.
        ArticulationJoint neck = PartDepot.Instance.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        ControlMap_Movement neckMap = (ControlMap_Movement)neck.CreateNewControlMap();
        scheme.RegisterControlMap(neckMap);
        neckMap.Rebind(() => { });
        // Moving the trigger here binds the neck's map to the same pad.
        Trigger(1f);
        Func<float> neckMovement = () => (neck.GetAnimatableDriver().GetCurrentTarget() as MovementDriverTarget).targetMovement;
        Trigger(0.6f);
        StandInHost.RunFrame(1f / FPS);
        Assert.Equal(0.2f, JointMovement(), 3);
        Assert.Equal(0.6f, neckMovement(), 3);
        // Passing the joint's map solos it: the joint now follows the input despite its track,
        // while the neck keeps 0.6 instead of following 0.3.
        player.SetRecordingControlScheme(scheme, scheme.GetControlMapForAnimatable(joint));
        Trigger(0.3f);
        StandInHost.RunFrame(1f / FPS);
        Assert.Equal(0.3f, JointMovement(), 3);
        Assert.Equal(0.6f, neckMovement(), 3);
    }

    [Fact]
    public void Recording_OnFirstInput_StartsWhereTheInputFirstMoves()
    {
        scheme.blendInOut = false;
        // OnFirstInput waits for the input to move before keys begin, rather than starting at
        // frame 32.
        scheme.captureBehavior = ControlScheme.CaptureBehavior.OnFirstInput;
        BotAnimationTrack track = TrackWith(joint, (0, 0.2f), (40, 0.2f), (96, 0.2f));

        RecordTake(time => time < 50f / FPS ? 0f : 0.9f);

        // The key at frame 40, inside the record area, is kept, and the next key is at 50, where
        // the input first moved.
        Assert.Equal(50, track.GetKeyframeAfterKeyframe(track.GetKeyframeFromFrame(40)).Frame);
        Assert.Equal(0.9f, MovementAt(track, 55), 3);
        // Playback went on past the record area with the existing motion.
        Assert.Equal(0.2f, JointMovement(), 3);

        // Blending, the take blends back to the existing motion at the record area's end too.
        StudioUndo.Instance.Undo();
        // Undo restores the flat track before the second take, which blends and uses a longer area
        // ending at 80.
        scheme.blendInOut = true;
        clip.recordAreaEnd = 80;
        RecordTake(time => time < 40f / FPS ? 0f : 0.9f);
        Assert.Equal(0.2f, MovementAt(track, 80), 2);
    }

    [Fact]
    public void Recording_APartWhoseDeviceConnectsDuringTheTakeIsNotRecorded()
    {
        scheme.blendInOut = false;
        ControlSchemeManager.Instance.controlSchemes.Add(scheme);
        ArticulationJoint neck = PartDepot.Instance.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        ControlMap_Movement neckMap = (ControlMap_Movement)neck.CreateNewControlMap();
        scheme.RegisterControlMap(neckMap);
        // A second pad exists only long enough to bind the neck's map and is then removed, so the
        // neck has no device when the take starts.
        Gamepad second = InputSystem.AddDevice<Gamepad>();
        neckMap.Rebind(() => { });
        InputState.Change(second.leftTrigger, 1f);
        InputState.Change(second.leftTrigger, 0f);
        InputSystem.RemoveDevice(second);

        RecordTake(time =>
        {
            // From 40/32 s on, a pad is added whenever the neck's map has no connected device.
            if (time >= 40f / FPS && !neckMap.DeviceConnected)
            {
                second = InputSystem.AddDevice<Gamepad>();
            }
            return 0.5f;
        });
        InputSystem.RemoveDevice(second);

        Assert.Null(clip.GetAnimationTrackForAnimatable(neck));
        Assert.Equal(0.5f, MovementAt(clip.GetAnimationTrackForAnimatable(joint), 64), 3);
    }

    [Fact]
    public void Rehearsal_MovesThePartButKeysNothing()
    {
        scheme.blendInOut = false;
        // Rehersal plays the input to the part but writes nothing to the clip.
        scheme.captureBehavior = ControlScheme.CaptureBehavior.Rehersal;

        RecordTake(time => 0.7f);

        Assert.Null(clip.GetAnimationTrackForAnimatable(joint));
        Assert.Equal(0.7f, JointMovement(), 3);
    }

    [Fact]
    public void Generator_KeysMovementWithinTheFitError_OnOffAtChanges_AndEachTrigger()
    {
        List<CurveGenerationSample> samples = new List<CurveGenerationSample>();
        for (int frame = 0; frame <= 60; frame++)
        {
            // 61 samples, one per frame over frames 0 to 60, of a sine around 0.5 with amplitude
            // 0.4.
            samples.Add(new CurveGenerationSample(frame / FPS, new MovementDriverTarget(joint.GetAnimatableDriver(), 0.5f + 0.4f * (float)Math.Sin(frame / 5f))));
        }
        MovementAnimationTrack track = new MovementAnimationTrack(joint, clip);
        // GenerateKeyframes returns keys per track; 0.02 is the fit error each sample is checked
        // against below, with a little slack.
        track.AddKeyframes(new SamplesToKeyframesGenerator(samples, track, 0.02f).GenerateKeyframes()[track]);
        foreach (CurveGenerationSample sample in samples)
        {
            float movement = (sample.target as MovementDriverTarget).targetMovement;
            Assert.InRange(MovementAt(track, sample.playtimeInSeconds * FPS) - movement, -0.0201f, 0.0201f);
        }

        OnOffAnimationTrack onOffTrack = new OnOffAnimationTrack(joint, clip);
        // Samples off, off, on, on, off for frames 0 to 4; ConvertAll gives each a playtime of 0,
        // which the loop then replaces with i / FPS.
        List<CurveGenerationSample> onOffSamples = new List<bool> { false, false, true, true, false }
            .ConvertAll(on => new CurveGenerationSample(0f, new OnOffDriverTarget(null, on)));
        for (int i = 0; i < onOffSamples.Count; i++)
        {
            onOffSamples[i] = new CurveGenerationSample(i / FPS, onOffSamples[i].target);
        }
        List<BotKeyframe> onOffKeys = new SamplesToKeyframesGenerator(onOffSamples, onOffTrack, 0.035f).GenerateKeyframes()[onOffTrack];
        // Keys appear only where the state changes: frame 0 off, frame 2 on, frame 4 off.
        Assert.Equal(new[] { 0, 2, 4 }, onOffKeys.ConvertAll(key => key.Frame));
        Assert.Equal(new[] { false, true, false }, onOffKeys.ConvertAll(key => ((OnOffKeyframe)key).on));

        TriggerAnimationTrack triggerTrack = new TriggerAnimationTrack(joint, clip);
        List<CurveGenerationSample> triggerSamples = new List<CurveGenerationSample>
        {
            new CurveGenerationSample(3 / FPS, new TriggerDriverTarget(null)),
            new CurveGenerationSample(7 / FPS, new TriggerDriverTarget(null)),
        };
        List<BotKeyframe> triggerKeys = new SamplesToKeyframesGenerator(triggerSamples, triggerTrack, 0.035f).GenerateKeyframes()[triggerTrack];
        // Each trigger sample becomes its own key, at frames 3 and 7.
        Assert.Equal(new[] { 3, 7 }, triggerKeys.ConvertAll(key => key.Frame));

        PoseBlend blend = PartDepot.Instance.CreatePart<PoseBlend>(null, Vector3.zero, Quaternion.identity);
        DimensionalAnimationTrack blendTrack = (DimensionalAnimationTrack)blend.CreateNewTrack(clip);
        List<CurveGenerationSample> blendSamples = new List<CurveGenerationSample>
        {
            new CurveGenerationSample(0f, new DimensionalDriverTarget(blend.GetAnimatableDriver(), new List<float> { 0.1f, 0.9f })),
            new CurveGenerationSample(1f, new DimensionalDriverTarget(blend.GetAnimatableDriver(), new List<float> { 0.3f, 0.5f })),
        };
        // The result holds an entry for each of the blend track's dimension tracks, and the key at
        // index 1 of each carries the second sample's value, 0.3 and 0.5.
        Dictionary<BotAnimationTrack, List<BotKeyframe>> blendKeys = new SamplesToKeyframesGenerator(blendSamples, blendTrack, 0.035f).GenerateKeyframes();
        Assert.Equal(new[] { 0.3f, 0.5f }, blendTrack.dimensionTracks.ConvertAll(track => ((MovementKeyframe)blendKeys[track][1]).Movement));
    }

    [Fact]
    public void CurveQueries_KeepTheMotionBeforeAndShiftTheMotionAfterTheRecordArea()
    {
        ArticulationJoint other = PartDepot.Instance.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        BotAnimationTrack track = TrackWith(joint, (0, 0.2f), (48, 0.8f), (96, 0.4f));
        TrackWith(other, (0, 0.1f), (96, 0.9f));
        scheme.blendInOut = false;
        // 32 is the record area's start frame; the scheme holds only the joint's map, so the other
        // part is not recorded.
        AnimationRecorder recorder = new AnimationRecorder(32, scheme);

        List<IMovementCurve> before = recorder.GetAllNonRecordingCurves();
        IMovementCurve recordedBefore = before.Find(curve => curve.GetAnimatableDriver() == joint.GetAnimatableDriver());
        Assert.Equal(2, before.Count);
        // The joint's motion before recording runs from 0 for 32 frames, 1 s, while the other
        // part's curve covers the whole 3-second clip.
        Assert.Equal(0f, recordedBefore.GetStartTimeInSeconds(), 3);
        Assert.Equal(1f, recordedBefore.GetDurrationInSeconds(), 3);
        Assert.Equal(3f, before.Find(curve => curve != recordedBefore).GetDurrationInSeconds(), 3);

        // After the area only the joint gets a curve, shifted to start at 0; it lasts 1 s, frames
        // 64 to 96, and starts at the track's value at frame 64.
        List<IMovementCurve> after = recorder.GetAllPostRecordingMovementCurves(3f);
        Assert.Single(after);
        Assert.Equal(joint.GetAnimatableDriver(), after[0].GetAnimatableDriver());
        Assert.Equal(0f, after[0].GetStartTimeInSeconds(), 3);
        Assert.Equal(1f, after[0].GetDurrationInSeconds(), 3);
        Assert.Equal(MovementAt(track, 64), ((CurvedDriverMovementCurve)after[0]).bezierCurve.Evaluate(0f), 3);

        // ShowInput drops the joint's before-curve and makes the after-query return null.
        scheme.SetPrePostRecordingBehavior(ControlScheme.PrePostRecordingBehavior.ShowInput);
        Assert.Empty(recorder.GetAllNonRecordingCurves().FindAll(curve => curve.GetAnimatableDriver() == joint.GetAnimatableDriver()));
        Assert.Null(recorder.GetAllPostRecordingMovementCurves(3f));
    }
}
