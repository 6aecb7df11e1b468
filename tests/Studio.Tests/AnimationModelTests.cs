/*
 * Checks the animation model through one clip on which 30 frames make a second. It covers keyframe
 * ordering and the events it raises, values read back from tracks at given times, curve trimming
 * and offsets, curves that reach linked motors and sibling joints, and speed checks against a
 * motor. Each test adds tracks to the clip field, then asserts on the targets, curves or invalid
 * tracks the clip reports. The class itself receives the events, so a test can inspect what its
 * latest call raised.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using Xunit;
using HandleType = JalveVio.Bottango.Articulation.MovementKeyframe.KeyframeHandleType;

public class AnimationModelTests : IEventResponder
{
    /// <summary>
    /// Every event sent to this responder, in order; tests read the last entry to see what their
    /// most recent call raised.
    /// </summary>
    private readonly List<BaseEvent> events = new List<BaseEvent>();
    private readonly BotAnimationClip clip;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with an empty event list and a
    /// fresh clip set as the selected one.
    /// </summary>
    public AnimationModelTests()
    {
        new EventsManager().RegisterResponder(this, true);
        new AnimationManager();
        clip = new BotAnimationClip("Clip", 30, 300);
        AnimationManager.Instance.selectedAnimationClip = clip;
    }

    void IEventResponder.HandleEvent(BaseEvent baseEvent)
    {
        events.Add(baseEvent);
    }

    /// <summary>
    /// The animatable creates its own kind of track for the clip; a PoseBlend gives a
    /// DimensionalAnimationTrack, as the cast in that test shows. Called with no keyframes, it adds
    /// an empty track.
    /// </summary>
    private BotAnimationTrack AddTrack(IAnimatable animatable, params BotKeyframe[] keyframes)
    {
        BotAnimationTrack track = animatable.CreateNewTrack(clip);
        clip.AddTrack(track);
        track.AddKeyframes(new List<BotKeyframe>(keyframes));
        return track;
    }

    /// <summary>
    /// Handles a third of a one-second segment long and flat, unless the type makes a side linear.
    /// </summary>
    private static MovementKeyframe Key(int frame, float movement, HandleType handleType = HandleType.LinearBoth)
    {
        return new MovementKeyframe(frame, movement)
        {
            HandleType = handleType,
            InTangent = new Tangent(-1f / 3f, 0f),
            OutTangent = new Tangent(1f / 3f, 0f)
        };
    }

    /// <summary>
    /// The cast throws if the target at that time is not a movement target.
    /// </summary>
    private static float MovementAt(BotAnimationTrack track, float seconds)
    {
        return ((MovementDriverTarget)track.GetTargetForPlaytime(seconds)).targetMovement;
    }

    [Fact]
    public void KeyframesStayInFrameOrderThroughAddChangeAndRemove()
    {
        // These are added out of order: the track is expected to sort them by frame and raise one
        // add event that holds all three.
        MovementKeyframe late = Key(20, 0f);
        MovementKeyframe early = Key(0, 0f);
        MovementKeyframe middle = Key(10, 0f);
        BotAnimationTrack track = AddTrack(new ArticulationJoint(), late, early, middle);

        Assert.Equal(new BotKeyframe[] { early, middle, late }, track.keyframes);
        Assert.Same(track, late.animationTrack);
        Assert.Equal(3, Assert.IsType<UIEvent_AnimationKeyframesAddedToTrack>(events[events.Count - 1]).keyframesAdded.Count);
        Assert.True(track.KeyframeIsFirstKeyframe(early));
        Assert.True(track.KeyframeIsLastKeyframe(late));
        Assert.False(track.KeyframeIsLastKeyframe(middle));
        Assert.Same(middle, track.GetKeyframeAfterKeyframe(early));
        Assert.Null(track.GetKeyframeAfterKeyframe(late));
        Assert.Same(middle, track.GetKeyframeFromFrame(10));
        Assert.Null(track.GetKeyframeFromFrame(5));

        // Setting Frame is followed by KeyframesChanged, which is expected to re-sort the keys to
        // frames 10, 20, 25 and raise a changed event naming the track.
        early.Frame = 25;
        track.KeyframesChanged();
        Assert.Equal(new BotKeyframe[] { middle, late, early }, track.keyframes);
        Assert.Same(track, Assert.IsType<UIEvent_AnimationKeyframesChanged>(events[events.Count - 1]).animationTrack);

        track.RemoveKeyframes(new List<BotKeyframe>() { middle });
        Assert.Equal(new BotKeyframe[] { late, early }, track.keyframes);
        Assert.Same(middle, Assert.IsType<UIEvent_AnimationKeyframesRemovedFromTrack>(events[events.Count - 1]).keyframesRemoved[0]);
    }

    [Theory]
    [InlineData(HandleType.LinearBoth, HandleType.LinearBoth, 0.25f)]
    [InlineData(HandleType.Free, HandleType.Free, 0.15625f)]
    [InlineData(HandleType.LinearOut, HandleType.LinearIn, 0.25f)]
    [InlineData(HandleType.Free, HandleType.LinearIn, 0.109375f)]
    public void MovementFollowsTheBezierOfTheTangentsAndHoldsOutsideTheKeyframes(HandleType first, HandleType second, float expectedQuarterWay)
    {
        // Keys at frames 30 and 60 are 1 s and 2 s, so 1.25 s is a quarter of the way. With flat
        // Free handles a third of the second long, x runs evenly, t is 0.25, and movement is
        // 3·0.75·0.25²·1 + 0.25³ = 0.15625. A linear in-handle on the second key puts its control
        // at two thirds height, giving 3·0.75·0.0625·(2/3) + 0.015625 = 0.109375. A linear
        // out-handle on the first key with a linear in-handle on the second gives the straight
        // line, 0.25.
        BotAnimationTrack track = AddTrack(new ArticulationJoint(), Key(30, 0f, first), Key(60, 1f, second));

        Assert.Equal(expectedQuarterWay, MovementAt(track, 1.25f), 4);
        // Before the first key (0.5 s) the first value holds; after the last key (3 s) the last
        // value holds.
        Assert.Equal(0f, MovementAt(track, 0.5f));
        Assert.Equal(1f, MovementAt(track, 3f));
    }

    [Fact]
    public void OnOffHoldsEachKeyframeAndTriggerFiresOnlyOnItsFrame()
    {
        OnOffEventCaster onOff = new OnOffEventCaster();
        TriggerEventCaster trigger = new TriggerEventCaster();
        AddTrack(onOff, new OnOffKeyframe(20, false), new OnOffKeyframe(10, true));
        AddTrack(trigger, new TriggerKeyframe(15));

        // 15/30 s is frame 15. The on-off track holds its frame-10 value (on), and the trigger
        // gives a target only on its own frame, as the check at frame 25 shows. Targets come back
        // in the order the tracks were added.
        List<IAnimatableDriverTarget> atTrigger = clip.GetTargetsForPlaytime(15f / 30f);
        Assert.Equal(2, atTrigger.Count);
        Assert.True(((OnOffDriverTarget)atTrigger[0]).on);
        Assert.Same(onOff.GetAnimatableDriver(), atTrigger[0].GetAnimatableDriver());
        Assert.Same(trigger.GetAnimatableDriver(), Assert.IsType<TriggerDriverTarget>(atTrigger[1]).GetAnimatableDriver());

        List<IAnimatableDriverTarget> afterOff = clip.GetTargetsForPlaytime(25f / 30f);
        Assert.False(((OnOffDriverTarget)Assert.Single(afterOff)).on);
        // Before its first keyframe, the on-off track already reports that keyframe's value.
        Assert.True(((OnOffDriverTarget)Assert.Single(clip.GetTargetsForPlaytime(0f))).on);
    }

    [Fact]
    public void DimensionalTrackMovesEachKeyedDimensionAndKeepsTheOthers()
    {
        PoseBlend poseBlend = new PoseBlend();
        DimensionalAnimationTrack track = (DimensionalAnimationTrack)AddTrack(poseBlend);
        // A dimensional track with no keyframes yields no target at all.
        Assert.Empty(clip.GetTargetsForPlaytime(0.5f));

        // The expressed values are 0 and 0.75, and only dimension 0 gets keyframes. At 0.5 s
        // (frame 15) dimension 0 reads 0.5 on its straight line, while dimension 1 keeps 0.75.
        poseBlend.GetAnimatableDriver().ExpressTarget(new DimensionalDriverTarget(poseBlend.GetAnimatableDriver(), new List<float>() { 0f, 0.75f }));
        track.dimensionTracks[0].AddKeyframes(new List<BotKeyframe>() { Key(0, 0f), Key(30, 1f) });

        DimensionalDriverTarget target = (DimensionalDriverTarget)Assert.Single(clip.GetTargetsForPlaytime(0.5f));
        Assert.Equal(0.5f, target.dimensionMovements[0], 4);
        Assert.Equal(0.75f, target.dimensionMovements[1]);
        Assert.Same(track, track.dimensionTracks[1].parentDimensionalTrack);
    }

    [Fact]
    public void TrimKeepsTheShapeOfTheKeptPartAndOffsetMovesIt()
    {
        AddTrack(new ArticulationJoint(), Key(0, 0f, HandleType.Free), Key(30, 1f, HandleType.Free));
        CurvedDriverMovementCurve curve = (CurvedDriverMovementCurve)Assert.Single(clip.GetAllCurves());
        BezierCurve whole = curve.bezierCurve;

        // Trimming a 0–1 s curve to 0.5–2 s keeps its 0.5–1 s part. With the last argument true,
        // that part is expected to start at 0, so its point at 0.25 matches the whole curve's
        // point at 0.75.
        curve.Trim(0.5f, 2f, true);
        Assert.Equal(0f, curve.GetStartTimeInSeconds(), 4);
        Assert.Equal(0.5f, curve.GetDurrationInSeconds(), 4);
        Assert.Equal(whole.Evaluate(0.75f), curve.bezierCurve.Evaluate(0.25f), 4);

        // A 1500 ms offset puts the 0.5 s curve at 1.5–2 s, so the old 0.75 point now lies at
        // 1.75. A range that ends at the curve's start does not count as falling in it; one that
        // overlaps its end does.
        curve.OffsetStartTimeInMS(1500);
        Assert.Equal(1.5f, curve.GetStartTimeInSeconds(), 4);
        Assert.Equal(whole.Evaluate(0.75f), curve.bezierCurve.Evaluate(1.75f), 4);
        Assert.False(curve.FallsInRange(0f, 1.5f));
        Assert.True(curve.FallsInRange(1.9f, 3f));
    }

    [Fact]
    public void CurvesReachTheLinkedMotorAndSiblingJointsAndTrimApart()
    {
        Motor motor = new Motor();
        ArticulationJoint joint = new ArticulationJoint();
        ArticulationJoint sibling = new ArticulationJoint();
        joint.LinkMotor(motor);
        sibling.LinkMotor(motor);
        // Three keys make two segments per driver, so 6 curves are expected: two for the motor,
        // two for the sibling, and two left over.
        AddTrack(joint, Key(0, 0f), Key(30, 1f), Key(60, 0f));

        List<IMovementCurve> curves = clip.GetAllCurves();
        Assert.Equal(6, curves.Count);
        Assert.Equal(2, curves.FindAll(c => c.GetAnimatableDriver() == motor.GetAnimatableDriver()).Count);
        Assert.Equal(2, curves.FindAll(c => c.GetAnimatableDriver() == sibling.GetAnimatableDriver()).Count);

        // Trimming the first curve to half a second is expected to leave the next two at a full
        // second each.
        curves[0].Trim(0f, 0.5f, false);
        Assert.Equal(0.5f, curves[0].GetDurrationInSeconds(), 4);
        Assert.All(curves.GetRange(1, 2), c => Assert.Equal(1f, c.GetDurrationInSeconds(), 4));
    }

    [Theory]
    [InlineData(true, 10, HandleType.LinearBoth, true)]
    [InlineData(true, 20, HandleType.LinearBoth, false)]
    [InlineData(true, 20, HandleType.Free, true)]
    [InlineData(false, 1, HandleType.LinearBoth, false)]
    public void TrackIsInvalidWhereItMovesFasterThanTheMotorAllows(bool linked, int endFrame, HandleType handleType, bool invalid)
    {
        Motor motor = new Motor() { maxSpeed = 2f };
        ArticulationJoint joint = new ArticulationJoint();
        if (linked)
        {
            joint.LinkMotor(motor);
        }
        // An unlinked joint's track is added first; the count check makes sure this track is never
        // reported as invalid.
        AddTrack(new ArticulationJoint(), Key(0, 0f), Key(30, 0.5f));
        // The expected results fit a per-second limit. A linear move of 1 in 10 frames is 3 per
        // second, above maxSpeed 2, while 20 frames gives 1.5. Flat Free handles make the middle
        // of the move steeper than that 1.5 average. An unlinked joint is not checked even for a
        // 1-frame move.
        BotAnimationTrack track = AddTrack(joint, Key(0, 0f, handleType), Key(endFrame, 1f, handleType));

        Assert.Equal(invalid, clip.GetInvalidAnimationTracks().Contains(track));
        Assert.Equal(invalid ? 1 : 0, clip.GetInvalidAnimationTracks().Count);
    }
}
