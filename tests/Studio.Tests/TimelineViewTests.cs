/*
 * Exercises the studio timeline's keyframe views, master marker row, selection and undo through a
 * fresh ViewScene per test. Each test builds tracks on the scene's clip, calls Start to open it,
 * drives pointer events on views, then checks view positions, sprites, colours, selection and
 * model frames. View throws KeyNotFoundException when a keyframe has no view, so tests use that to
 * show a view was removed or culled. Positions use the scene's mapping: x = frame × 10 + 55 and y
 * = 20 + movement × 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TimelineViewTests : IDisposable
{
    /// <summary>
    /// Not readonly because OnOffSpritesTriggersAndAudioBlocks swaps in a scene built with
    /// renderMovementOnly false.
    /// </summary>
    private ViewScene scene = new ViewScene();

    private static SelectionSet Selection => StudioSelectionManager.Instance.KeyframeSelectionSet;

    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so every test starts
    /// from its own scene.
    /// </summary>
    public void Dispose() => scene.Dispose();

    private Vector2 At(BotKeyframe keyframe) => (scene.View(keyframe).transform as RectTransform).anchoredPosition;

    /// <summary>
    /// GetComponentsInChildren returns the root's own Image first when it has one, so index 1 is
    /// the first child Image, which carries the track colour; the root Image is checked directly
    /// elsewhere.
    /// </summary>
    private Color ColourOf(BotKeyframe keyframe) => scene.View(keyframe).gameObject.GetComponentsInChildren<Image>()[1].color;

    private static PointerEventData Pointer(float x, float y = 0f) => new PointerEventData { position = new Vector2(x, y) };

    private AnimationMasterKeyframeView[] MarkerViews() => scene.master.gameObject.GetComponentsInChildren<AnimationMasterKeyframeView>();

    /// <summary>
    /// Uses world x sorted ascending, so the expected lists below are marker frames × 10 with no
    /// graph offset.
    /// </summary>
    private List<float> Markers() => MarkerViews().Select(marker => marker.transform.position.x).OrderBy(x => x).ToList();

    [Fact]
    public void KeyframeViewsFollowKeyframesAndTracks()
    {
        MovementKeyframe a0 = new MovementKeyframe(0, 0f), a1 = new MovementKeyframe(10, 1f), b0 = new MovementKeyframe(0, 0.5f);
        BotAnimationTrack a = scene.Track(scene.Part<Motor>(), a0, a1);
        BotAnimationTrack b = scene.Track(scene.Part<ArticulationJoint>(), b0);
        scene.Start();
        // Frame 10 gives 10 × 10 + 55 = 155, and movement 1 gives 20 + 1 × 200 = 220.
        Assert.Equal(new Vector2(155f, 220f), At(a1));

        // The motor's full move takes 0.5 s: asking it in 0.2 s makes the track invalid.
        MovementKeyframe added = new MovementKeyframe(12, 0f);
        a.AddKeyframes(new List<BotKeyframe> { added });
        Assert.Equal(new Vector2(175f, 20f), At(added));
        Assert.All(new[] { a0, added }, keyframe => Assert.Equal(Color.black, scene.View(keyframe).GetComponent<Image>().color));
        a.RemoveKeyframes(new List<BotKeyframe> { added });
        Assert.Throws<KeyNotFoundException>(() => scene.View(added));

        // Colour goes by track order: the first track is red and the second green.
        Assert.Equal((Color.red, Color.green), (ColourOf(a0), ColourOf(b0)));
        scene.tracks.MoveTrack(b, 0);
        // Moving b to index 0 swaps the colours, showing they follow position rather than the
        // track.
        Assert.Equal((Color.red, Color.green), (ColourOf(b0), ColourOf(a0)));
        scene.tracks.RemoveTracks(new List<BotAnimationTrack> { b });
        Assert.Throws<KeyNotFoundException>(() => scene.View(b0));
        Assert.Equal(Color.red, ColourOf(a0));
        StudioUndo.Instance.Undo();
        // Undo restores b at index 0, so b0 is red again.
        Assert.Equal((Color.red, Color.green), (ColourOf(b0), ColourOf(a0)));
    }

    [Fact]
    public void SoloViewportClickZoomAndClipChange()
    {
        MovementKeyframe a0 = new MovementKeyframe(10, 0f), b0 = new MovementKeyframe(0, 0.5f);
        scene.Track(scene.Part<ArticulationJoint>(), a0);
        BotAnimationTrack b = scene.Track(scene.Part<ArticulationJoint>(), b0);
        scene.Start();

        AnimationManager.Instance.soloTracks.SetSoloed(b, true);
        // Soloing b leaves a0 without a view.
        Assert.Throws<KeyNotFoundException>(() => scene.View(a0));
        Selection.SetSelection(b0);
        scene.graph.OnPointerClick(Pointer(0f));
        Assert.Empty(Selection.GetSelection());
        // After the empty click clears the selection, the test expects a0's view back at frame 10,
        // movement 0.
        Assert.Equal(new Vector2(155f, 20f), At(a0));

        AnimationManager.Instance.SelectedFrame = 50;
        scene.time.SetZoom(2f);
        // At zoom 2 a frame spans 20 px: 10 × 20 + 55 = 255.
        Assert.Equal(new Vector2(255f, 20f), At(a0));
        // Frame 50 is half of the 100-frame clip, matching the asserted 0.5.
        Assert.Equal(0.5f, scene.scroll.normalizedPosition.x);

        scene.panel.SelectAnimationClip(new BotAnimationClip("other", 10, 100));
        // Opening another clip drops every view and marker of the old one.
        Assert.Throws<KeyNotFoundException>(() => scene.View(b0));
        Assert.Empty(Markers());
    }

    [Fact]
    public void ClicksSelectAndADragMovesTheSelectionAsOneUndoableStep()
    {
        MovementKeyframe k0 = new MovementKeyframe(0, 0.2f), k1 = new MovementKeyframe(10, 0.5f), k2 = new MovementKeyframe(20, 0.8f);
        scene.Track(scene.Part<ArticulationJoint>(), k0, k1, k2);
        scene.Start();

        // Trace: plain click gives {k0}; shift adds k1, giving {k0, k1}; control on k0 removes it,
        // leaving {k1}; command adds k2, giving {k1, k2}; the plain click on the already selected
        // k2 keeps {k1, k2}.
        foreach ((MovementKeyframe keyframe, KeyCode key) in new[] { (k0, KeyCode.None), (k1, KeyCode.LeftShift), (k0, KeyCode.RightControl), (k2, KeyCode.LeftCommand), (k2, KeyCode.None) })
        {
            // The modifier is held only for the pointer-down.
            Input.SetKey(key, true);
            scene.View(keyframe).OnPointerDown(Pointer(0f));
            Input.SetKey(key, false);
        }
        Assert.Equal(new List<ISelectable> { k1, k2 }, Selection.GetSelection());
        Assert.Same(scene.unselected, scene.View(k0).GetComponent<Image>().sprite);
        Assert.Same(scene.selected, scene.View(k1).GetComponent<Image>().sprite);

        // 2 frames right and 0.1 up; a step taking k1 before the clip's start is not taken.
        scene.View(k1).OnBeginDrag(Pointer(155f, 120f));
        // A 20 px move in x is 2 frames. A 20 px move in y is 0.1 movement, so k1 goes from 0.5 to
        // 0.6 and k2 from 0.8 to 0.9.
        scene.View(k1).OnDrag(Pointer(175f, 140f));
        // x = 0 would place k1 at frame −15.5, before the clip's start.
        scene.View(k1).OnDrag(Pointer(0f, 140f));
        scene.View(k1).OnEndDrag(Pointer(0f));
        Assert.Equal((12, 22), (k1.Frame, k2.Frame));
        Assert.Equal(0.9f, k2.Movement, 4);
        // Unity's Vector2 == allows for small float error, which the 0.6 × 200 arithmetic can
        // produce.
        Assert.True(new Vector2(175f, 140f) == At(k1));

        StudioUndo.Instance.Undo();
        // A single Undo rolls back both keyframes' frames and movement.
        Assert.Equal((10, 20, 0.5f), (k1.Frame, k2.Frame, k1.Movement));
        Assert.Equal(new Vector2(155f, 120f), At(k1));
    }

    [Fact]
    public void OnOffSpritesTriggersAndAudioBlocks()
    {
        scene.Dispose();
        scene = new ViewScene(renderMovementOnly: false);
        OnOffKeyframe on = new OnOffKeyframe(0, true), off = new OnOffKeyframe(10, false);
        TriggerKeyframe trigger = new TriggerKeyframe(40);
        // 2000 samples at 1000 Hz is 2 s of audio: the first 1000 samples are 0.5 and the rest 1.
        AudioClip audioClip = AudioClip.Create("audio", 2000, 1, 1000, false);
        audioClip.SetData(Enumerable.Repeat(0.5f, 1000).Concat(Enumerable.Repeat(1f, 1000)).ToArray(), 0);
        AudioKeyframe cutByNext = new AudioKeyframe(10, 5f), whole = new AudioKeyframe(30, 1f), cutByEnd = new AudioKeyframe(80, 5f);
        BotAnimationTrack onOffTrack = scene.Track(scene.Part<OnOffEventCaster>(), on, off);
        BotAnimationTrack triggerTrack = scene.Track(scene.Part<TriggerEventCaster>(), trigger);
        BotAnimationTrack audioTrack = scene.Track(new BotAudioEffector(audioClip), cutByNext, whole, cutByEnd);
        scene.Start();
        new[] { onOffTrack, triggerTrack, audioTrack }.ToList().ForEach(track => AnimationManager.Instance.soloTracks.SetSoloed(track, true));

        Assert.Same(scene.offUnselected, scene.View(off).GetComponent<Image>().sprite);
        Selection.SetSelection(off);
        Assert.Same(scene.unselected, scene.View(on).GetComponent<Image>().sprite);
        Assert.Same(scene.offSelected, scene.View(off).GetComponent<Image>().sprite);
        off.on = true;
        onOffTrack.KeyframesChanged();
        Assert.Same(scene.selected, scene.View(off).GetComponent<Image>().sprite);
        Assert.Equal(new Vector2(455f, 220f), At(trigger));

        // Widths fit 1 s for whole (10 frames, 100 px). cutByNext stops at frame 30 and cutByEnd
        // at the clip's end, frame 100, so each spans 20 frames, 200 px.
        Assert.Equal(new[] { 200f, 100f, 200f }, new[] { cutByNext, whole, cutByEnd }.Select(keyframe => (scene.View(keyframe).transform as RectTransform).sizeDelta.x));
        // whole covers only the first second, where every sample is 0.5.
        Assert.All(scene.View(whole).GetComponent<WaveformImageView>().peaks, peak => Assert.Equal(0.5f, peak));
        float y = At(whole).y;
        scene.tracks.SetTrackExpanded(audioTrack, true);
        // Expanding the track raises the block height to 60, and the block's y drops by 20.
        Assert.Equal(new Vector2(100f, 60f), (scene.View(whole).transform as RectTransform).sizeDelta);
        Assert.Equal(y - 20f, At(whole).y);
    }

    [Fact]
    public void MasterRowKeepsOneMarkerPerFrameWithSelectionDragBoxAndCulling()
    {
        MovementKeyframe a0 = new MovementKeyframe(0, 0f), a20 = new MovementKeyframe(20, 0f), b20 = new MovementKeyframe(20, 1f);
        scene.Track(scene.Part<ArticulationJoint>(), a0, a20);
        BotAnimationTrack b = scene.Track(scene.Part<ArticulationJoint>(), b20, new MovementKeyframe(50, 1f));
        scene.Start();
        // Both keyframes at frame 20 share a single marker, so three markers stand for four
        // keyframes.
        Assert.Equal(new List<float> { 0f, 200f, 500f }, Markers());

        AnimationMasterKeyframeView marker = MarkerViews().First(view => scene.master.GetFrameForView(view) == 20);
        marker.OnPointerDown(Pointer(200f));
        // Pressing a marker selects every keyframe on its frame.
        Assert.Equal(new List<ISelectable> { a20, b20 }, Selection.GetSelection());
        Assert.Same(scene.selected, marker.GetComponent<Image>().sprite);

        marker.OnBeginDrag(Pointer(200f));
        marker.OnDrag(Pointer(300f, 30f));
        marker.OnEndDrag(Pointer(300f));
        // A +100 px drag is +10 frames; the y change leaves movement untouched.
        Assert.Equal((30, 30, 1f), (a20.Frame, b20.Frame, b20.Movement));
        Assert.Equal(new List<float> { 0f, 300f, 500f }, Markers());
        StudioUndo.Instance.Undo();
        Assert.Equal(new List<float> { 0f, 200f, 500f }, Markers());

        scene.tracks.RemoveTracks(new List<BotAnimationTrack> { b });
        Assert.Equal(new List<float> { 0f, 200f }, Markers());
        StudioUndo.Instance.Undo();
        Assert.Equal(new List<float> { 0f, 200f, 500f }, Markers());
        StudioUndo.Instance.Redo();
        // Redo removes b again, leaving markers at 0 and 200.
        marker = MarkerViews().Single(view => scene.master.GetFrameForView(view) == 0);
        marker.OnBeginDrag(Pointer(0f));
        marker.OnEndDrag(Pointer(0f));
        scene.box.OnBeginDrag(Pointer(-5f, -5f));
        // The box spans x from −5 to 150, so it reaches only frame 0, not the marker at 200.
        scene.box.OnDrag(Pointer(150f, 5f));
        Assert.Equal(new List<ISelectable> { a0 }, Selection.GetSelection());

        scene.maskAnchor.anchoredPosition = new Vector2(0f, -10f);
        scene.master.Update();
        // After the mask moves 10 px down, Update hides the master row by setting its CanvasGroup
        // alpha to 0.
        Assert.Equal(0f, scene.master.GetComponent<CanvasGroup>().alpha);
    }
}
