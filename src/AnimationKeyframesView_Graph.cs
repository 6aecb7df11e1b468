/*
 * Draws a graph timeline: each keyframe view is placed by frame on x and by value on y, each drawn
 * movement track gets a curve view, and each selected movement keyframe with a view gets a tangent
 * handle view. Reset, drawing, solo changes, keyframe removal and selection changes all end by
 * bringing curves or handles up to date, and handles are refreshed after positions. A handle drag
 * runs in order: begin captures an undo state and the grab offset, each drag turns the pointer
 * into a tangent relative to its keyframe, and the end registers the undo state.
 */
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

/// <summary>
/// The graph: keyframes placed by frame and value, the curve of each drawn movement track and the
/// tangent handles of the selected movement keyframes.
/// </summary>
public class AnimationKeyframesView_Graph : AnimationKeyframesView, IPointerClickHandler
{
    /// <summary>
    /// The x offset GraphTrackLinesView and GraphHandleView add to timeline positions.
    /// </summary>
    public const float X_OFFSET = 55f;

    [SerializeField] private UILineRenderer lineTemplate;
    [SerializeField] private UILineRenderer handleLineTemplate;
    [SerializeField] private KeyframeHandle handleTemplate;
    [SerializeField] private Sprite errorableSprite;
    [SerializeField] private Sprite solidSprite;
    [SerializeField] private float verticalPadding = 20f;

    /// <summary>
    /// One curve view per movement track drawn now; an entry goes when its track stops being drawn.
    /// </summary>
    private readonly Dictionary<BotAnimationTrack, GraphTrackLinesView> trackLines = new Dictionary<BotAnimationTrack, GraphTrackLinesView>();
    private readonly Dictionary<MovementKeyframe, GraphHandleView> handleViews = new Dictionary<MovementKeyframe, GraphHandleView>();
    /// <summary>
    /// Set only by HandleHandleDragBegun, which must run before HandleHandleDragged and
    /// HandleHandleDragEnded.
    /// </summary>
    private KeyframeEditedCommandState handleDragState;
    private bool handleDragInTangent;
    /// <summary>
    /// Keeps the handle where it was grabbed instead of jumping to the pointer: a handle at (300,
    /// 150) grabbed at (296, 152) gives (4, -2).
    /// </summary>
    private Vector2 handleGrabOffset;

    /// <summary>
    /// The y positions of movement 0 and 1: the graph's height less the padding.
    /// </summary>
    public Vector2 yMinMaxPosition => new Vector2(verticalPadding, (transform as RectTransform).sizeDelta.y - verticalPadding);

    public Vector2 GetKeyframePosition(MovementKeyframe keyframe)
    {
        return GetPosition(keyframe);
    }

    /// <summary>
    /// Movement keyframes sit at their movement, on/off ones at 1 when on, triggers at 1, others at 0.
    /// </summary>
    private Vector2 GetPosition(BotKeyframe keyframe)
    {
        // A movement keyframe at 0.25 on a 240-high graph with padding 20 gets y = 20 + 0.25 × 200
        // = 70; an off on/off keyframe sits at y 20.
        float value = keyframe is MovementKeyframe movementKeyframe ? movementKeyframe.Movement
            : (keyframe is OnOffKeyframe onOffKeyframe && onOffKeyframe.on) || keyframe is TriggerKeyframe ? 1f : 0f;
        Vector2 yMinMax = yMinMaxPosition;
        return new Vector2(timeStampView.GetRectTransformPositionFromFrame(keyframe.Frame) + X_OFFSET, yMinMax.x + value * (yMinMax.y - yMinMax.x));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        HandleViewportClick();
    }

    /// <summary>
    /// All curves are destroyed after the base reset, and handles are then checked again against
    /// the selection and the remaining keyframe views.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        foreach (GraphTrackLinesView lines in trackLines.Values)
        {
            lines.Destroy();
        }
        trackLines.Clear();
        UpdateHandleViews();
    }

    public override void DrawSelectedAnimation()
    {
        base.DrawSelectedAnimation();
        // After a full draw, every track to draw counts as added and none as removed.
        HandleDrawnTracksChanged(GetTracksToDraw(), new List<BotAnimationTrack>());
    }

    protected override List<BotAnimationTrack> GetTracksToDraw()
    {
        return GetTracksToDraw(GetSoloedTracks());
    }

    /// <summary>
    /// The selected clip's soloed tracks when it has any, else its graphable tracks, in clip order.
    /// </summary>
    private List<BotAnimationTrack> GetTracksToDraw(List<BotAnimationTrack> soloedTracks)
    {
        BotAnimationClip clip = AnimationManager.Instance.selectedAnimationClip;
        if (clip == null)
        {
            return new List<BotAnimationTrack>();
        }
        // Soloed tracks of other clips do not count, and FindAll keeps the clip's own order.
        List<BotAnimationTrack> soloedClipTracks = clip.animationTracks.FindAll(soloedTracks.Contains);
        return soloedClipTracks.Count > 0 ? soloedClipTracks : clip.animationTracks.FindAll(track => track.IsGraphable());
    }

    protected override void HandleSoloChanged(List<BotAnimationTrack> addedTracks, List<BotAnimationTrack> removedTracks, List<BotAnimationTrack> soloedTracks)
    {
        List<BotAnimationTrack> drawnTracks = GetTracksToDraw(soloedTracks);
        // The added and removed lists passed in are not used; removed is recomputed as every track
        // of the selected clip that is not drawn.
        HandleDrawnTracksChanged(drawnTracks, AnimationManager.Instance.selectedAnimationClip.animationTracks.FindAll(track => !drawnTracks.Contains(track)));
    }

    /// <summary>
    /// Also drops the curves of tracks no longer drawn and draws the curves of the given tracks.
    /// </summary>
    protected override void UpdateKeyframePositions(Dictionary<BotAnimationTrack, List<BotKeyframe>> keyframes)
    {
        List<BotAnimationTrack> drawnTracks = GetTracksToDraw();
        // Invalid tracks are looked up only when there are keyframes to place; with none, the loop
        // below never reads the null.
        List<BotAnimationTrack> invalidTracks = keyframes.Count > 0 ? AnimationManager.Instance.selectedAnimationClip.GetInvalidAnimationTracks() : null;
        // Keys are copied because removing from a Dictionary while enumerating it throws.
        foreach (BotAnimationTrack track in new List<BotAnimationTrack>(trackLines.Keys))
        {
            if (!drawnTracks.Contains(track))
            {
                trackLines[track].Destroy();
                trackLines.Remove(track);
            }
        }

        foreach (KeyValuePair<BotAnimationTrack, List<BotKeyframe>> trackKeyframes in keyframes)
        {
            foreach (BotKeyframe keyframe in trackKeyframes.Value)
            {
                if (keyframeViews.TryGetValue(keyframe, out AnimationKeyframeView keyframeView))
                {
                    Vector2 position = GetPosition(keyframe);
                    (keyframeView.transform as RectTransform).anchoredPosition = position;
                    keyframeView.UpdatePosition(position);
                    keyframeView.UpdateValid(invalidTracks);
                }
            }
            // Curves exist only for drawn movement tracks; each is created on first need and
            // redrawn on every update.
            if (trackKeyframes.Key is MovementAnimationTrack && drawnTracks.Contains(trackKeyframes.Key))
            {
                if (!trackLines.ContainsKey(trackKeyframes.Key))
                {
                    trackLines.Add(trackKeyframes.Key, new GraphTrackLinesView(this, timeStampView, trackKeyframes.Key, lineTemplate, colors, errorableSprite, solidSprite));
                }
                trackLines[trackKeyframes.Key].Draw();
            }
        }
        // Handles come last so they read the keyframe positions just set.
        UpdateHandleViews();
    }

    protected override void RemoveKeyframeViews(BotAnimationTrack animationTrack, List<BotKeyframe> keyframes)
    {
        base.RemoveKeyframeViews(animationTrack, keyframes);
        UpdateAllKeyframePositions();
    }

    protected override void HandleKeyframeSelectionChanged(List<ISelectable> selectedItems, List<ISelectable> newlySelected, List<ISelectable> unselected)
    {
        UpdateHandleViews();
    }

    /// <summary>
    /// One handle view per selected movement keyframe that has a view here, each brought up to date.
    /// </summary>
    private void UpdateHandleViews()
    {
        List<ISelectable> selection = StudioSelectionManager.Instance.KeyframeSelectionSet.GetSelection();
        foreach (MovementKeyframe keyframe in new List<MovementKeyframe>(handleViews.Keys))
        {
            // A handle is dropped once its keyframe leaves the selection or loses its view.
            if (!selection.Contains(keyframe) || !keyframeViews.ContainsKey(keyframe))
            {
                handleViews[keyframe].Destroy();
                handleViews.Remove(keyframe);
            }
        }
        foreach (ISelectable selectable in selection)
        {
            if (selectable is MovementKeyframe keyframe && keyframeViews.ContainsKey(keyframe) && !handleViews.ContainsKey(keyframe))
            {
                handleViews.Add(keyframe, new GraphHandleView(keyframe, this, timeStampView, handleLineTemplate, handleTemplate));
            }
        }
        // Every handle, old or new, is updated so it follows its keyframe.
        foreach (GraphHandleView handleView in handleViews.Values)
        {
            handleView.Update();
        }
    }

    public void HandleHandleDragBegun(BotKeyframe keyframe, bool inTangent, Vector2 localPosition)
    {
        handleDragState = new KeyframeEditedCommandState(keyframe);
        handleDragInTangent = inTangent;
        // The keyframe must be a movement keyframe with a handle view, or the lookup throws.
        handleGrabOffset = handleViews[keyframe as MovementKeyframe].GetHandlePosition(keyframe, inTangent) - localPosition;
    }

    /// <summary>
    /// The dragged handle follows the pointer. An in handle stays before its keyframe and an out
    /// handle after it.
    /// </summary>
    public void HandleHandleDragged(Vector2 localPosition)
    {
        MovementKeyframe keyframe = handleDragState.GetKeyframe() as MovementKeyframe;
        Vector2 handlePosition = localPosition + handleGrabOffset;
        Vector2 yMinMax = yMinMaxPosition;
        // x is seconds from the keyframe: a keyframe at frame 30 in a 30 FPS clip sits at 1 s, so
        // a handle at playtime 0.8 s gives x = -0.2.
        float x = timeStampView.GetPlaytimeFromRectTransformPosition(handlePosition.x - X_OFFSET) - (float)keyframe.Frame / keyframe.animationTrack.parentClip.FPS;
        // y is movement relative to the keyframe: on the 20 to 220 range, a handle at y 170 is
        // movement 0.75, and for a keyframe at 0.5 that gives y = 0.25.
        float y = (handlePosition.y - yMinMax.x) / (yMinMax.y - yMinMax.x) - keyframe.Movement;
        if (handleDragInTangent)
        {
            // A handle dragged across its keyframe stops at x 0: an in handle at x 0.3 is placed
            // at 0, while y stays free.
            keyframe.InTangent = new Tangent(Mathf.Min(x, 0f), y);
        }
        else
        {
            keyframe.OutTangent = new Tangent(Mathf.Max(x, 0f), y);
        }
        keyframe.animationTrack.KeyframesChanged();
    }

    public void HandleHandleDragEnded()
    {
        // Nothing reaches the undo history unless recording the new values returns true.
        if (handleDragState.RecordNewValues())
        {
            StudioUndo.Instance.RegisterCommandState(handleDragState);
        }
    }
}
