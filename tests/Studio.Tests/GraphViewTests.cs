/*
 * Tests the keyframe graph drawn in a ViewScene. It covers how a track's curves become bezier
 * points spread over UILineRenderer objects and flagged by a slope limit, and which tangent
 * handles show for the selected keyframe by handle type. It also checks that dragging a handle
 * sets its tangent in one undoable step. Each test owns a new ViewScene and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;
using Xunit;
using HandleType = JalveVio.Bottango.Articulation.MovementKeyframe.KeyframeHandleType;

public class GraphViewTests : IDisposable
{
    private readonly ViewScene scene = new ViewScene();

    public void Dispose() => scene.Dispose();

    private UILineRenderer[] Lines() => scene.content.gameObject.GetComponentsInChildren<UILineRenderer>();

    /// <summary>
    /// Searches inactive handles too; Single fails the test unless exactly one handle matches the
    /// keyframe and side.
    /// </summary>
    private KeyframeHandle Handle(BotKeyframe keyframe, bool inTangent) => scene.content.gameObject.GetComponentsInChildren<KeyframeHandle>(true).Single(handle => handle.keyframe == keyframe && handle.inTangent == inTangent);

    /// <summary>
    /// Compares to three decimal places, since control points come from divisions by three.
    /// </summary>
    private static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
    }

    [Fact]
    public void TrackLinesAreBezierPointsSplitOverRenderersWithTheSpeedSlope()
    {
        // 3000 segments a curve make 24000 vertices a keyframe: two keyframes a renderer.
        scene.lineTemplate.BezierSegmentsPerCurve = 3000;
        MovementKeyframe k2 = new MovementKeyframe(20, 0.5f);
        BotAnimationTrack track = scene.Track(scene.Part<Motor>(), new MovementKeyframe(0, 0f), new MovementKeyframe(10, 1f), k2);
        scene.Start();

        // Three keyframes make two curves: seven points made of each curve's start, two control
        // points and the shared ends. They go to the first renderer, and the second renderer gets
        // a single point.
        Assert.Equal(new[] { 7, 1 }, Lines().Select(line => line.Points.Length));
        Vector2[] points = Lines()[0].Points;
        // Times 0, 10, 20 map to x 55, 155, 255, and values 0, 1, 0.5 map to y 20, 220, 120. That
        // is 10 px per time unit and 200 px per unit of value, offset by (55, 20).
        Assert.Equal(new[] { new Vector2(55f, 20f), new Vector2(155f, 220f), new Vector2(255f, 120f) }, new[] { points[0], points[3], points[6] });
        // Each control point sits a third of the way along its segment: (55, 20) plus (100, 200) /
        // 3, then (155, 220) minus the same step.
        Near(new Vector2(55f + 100f / 3f, 20f + 200f / 3f), points[1]);
        Near(new Vector2(155f - 100f / 3f, 220f - 200f / 3f), points[2]);

        // The motor's full move takes 0.5 s, 50 px: the slope may reach 200 px over 50.
        Assert.Equal((true, scene.errorable), (Lines()[0].invalidIfGreaterThanSlope, Lines()[0].sprite));
        Assert.Equal(4f, Lines()[0].maxValidSlope);
        // Doubling the zoom halves the allowed slope from 4 to 2, as the same move now spans twice
        // the width.
        scene.time.SetZoom(2f);
        Assert.Equal(2f, Lines()[0].maxValidSlope);

        track.RemoveKeyframes(new List<BotKeyframe> { k2 });
        // Removing the last keyframe leaves one curve: four points in one renderer.
        Assert.Equal(new[] { 4 }, Lines().Select(line => line.Points.Length));
        AnimationManager.Instance.soloTracks.SetSoloed(scene.Track(scene.Part<ArticulationJoint>(), new MovementKeyframe(0, 0f)), true);
        // After a new joint track is soloed, a single renderer remains, drawn with the solid
        // sprite and no slope limit.
        Assert.Equal((false, scene.solid), (Assert.Single(Lines()).invalidIfGreaterThanSlope, Lines()[0].sprite));
    }

    [Theory]
    [InlineData(0, false, true)]
    [InlineData(1, true, true)]
    [InlineData(2, true, false)]
    [InlineData(3, false, true)]
    [InlineData(4, true, false)]
    public void HandlesShowByHandleTypeExceptBeforeTheFirstAndAfterTheLast(int index, bool inShown, bool outShown)
    {
        // Expected results: the first keyframe hides its in handle and the last hides its out
        // handle. LinearOut hides the out handle, LinearIn hides the in handle, and Free shows
        // both.
        HandleType[] types = { HandleType.Free, HandleType.Free, HandleType.LinearOut, HandleType.LinearIn, HandleType.Free };
        MovementKeyframe[] keyframes = types.Select((type, i) => new MovementKeyframe(i * 10, 0.5f) { HandleType = type }).ToArray();
        scene.Track(scene.Part<ArticulationJoint>(), keyframes);
        scene.Start();

        StudioSelectionManager.Instance.KeyframeSelectionSet.SetSelection(keyframes[index]);
        Assert.Equal((inShown, outShown), (Handle(keyframes[index], true).gameObject.activeInHierarchy, Handle(keyframes[index], false).gameObject.activeInHierarchy));
        keyframes[index].HandleType = HandleType.LinearBoth;
        // The track is told its keyframes changed after the type is set; with LinearBoth, neither
        // handle is then shown.
        keyframes[index].animationTrack.KeyframesChanged();
        Assert.False(Handle(keyframes[index], true).gameObject.activeInHierarchy || Handle(keyframes[index], false).gameObject.activeInHierarchy);
        StudioSelectionManager.Instance.KeyframeSelectionSet.ClearSelection();
        // Once the selection is cleared, no handle, inactive ones included, is left pointing at a
        // keyframe.
        Assert.DoesNotContain(scene.content.gameObject.GetComponentsInChildren<KeyframeHandle>(true), handle => handle.keyframe != null);
    }

    [Fact]
    public void DraggingAHandleSetsItsTangentAsOneUndoableStep()
    {
        MovementKeyframe k1 = new MovementKeyframe(10, 1f) { HandleType = HandleType.Free, OutTangent = new Tangent(0.2f, 0.1f) };
        scene.Track(scene.Part<ArticulationJoint>(), new MovementKeyframe(0, 0f), k1, new MovementKeyframe(20, 0f));
        scene.Start();
        StudioSelectionManager.Instance.KeyframeSelectionSet.SetSelection(k1);
        KeyframeHandle handle = Handle(k1, false);
        // The out tangent (0.2, 0.1) puts the handle 20 px right of and 20 px above the keyframe
        // at (155, 220).
        Near(new Vector2(175f, 240f), (handle.transform as RectTransform).anchoredPosition);

        // Grabbed 1 px off its centre, the handle goes 0.1 s later and 0.1 lower; an out handle never goes before its keyframe.
        handle.OnBeginDrag(new PointerEventData { position = new Vector2(176f, 241f) });
        handle.OnDrag(new PointerEventData { position = new Vector2(186f, 221f) });
        // Rounded, because 0.2 + 0.1 in floats is not exact.
        Assert.Equal((0.3f, 0f), (MathF.Round(k1.OutTangent.X, 4), MathF.Round(k1.OutTangent.Y, 4)));
        Near(new Vector2(185f, 220f), (handle.transform as RectTransform).anchoredPosition);
        // Dragging to x 100, left of the keyframe at 155, clamps the out tangent's X to 0.
        handle.OnDrag(new PointerEventData { position = new Vector2(100f, 221f) });
        handle.OnEndDrag(new PointerEventData());
        Assert.Equal(0f, k1.OutTangent.X);

        // A single undo restores the tangent from before both drags and moves the handle back, so
        // the whole drag is one step.
        StudioUndo.Instance.Undo();
        Assert.Equal(new Tangent(0.2f, 0.1f), k1.OutTangent);
        Near(new Vector2(175f, 240f), (handle.transform as RectTransform).anchoredPosition);
    }
}
