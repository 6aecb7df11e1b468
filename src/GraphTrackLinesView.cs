/*
 * Draws a movement track's curve as cubic Bezier points, split across as many cloned line
 * renderers as a per-renderer vertex budget requires. Draw resizes the renderer pool, recolours
 * it, works out the slope limit implied by the driver's maximum speed, and then fills each
 * renderer with points. Each segment contributes its out tangent, the next keyframe's in tangent
 * and the next keyframe. Adjacent renderers share one boundary keyframe, so the curve has no gaps.
 * Destroy removes every clone in the pool.
 */
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Studio;
using JalveVio.Bottango.Studio.Preferences;
using JalveVio.Bottango.UI;
using JalveVio.Bottango.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphTrackLinesView
{
    private AnimationKeyframesView keyframesView;
    private TimeStampView timeStampView;
    private BotAnimationTrack animationTrack;
    private UILineRenderer lineTemplate;
    private AnimationTrackColors colors;
    /// <summary>
    /// Draw grows or shrinks this pool so that it holds exactly the number of renderers needed.
    /// </summary>
    private List<UILineRenderer> instantiatedRenderers = new List<UILineRenderer>();

    private const int MAX_VTRX_PER_RENDERER = 60000;

    /// <summary>
    /// These sprites are set through the constructor.
    /// </summary>
    [SerializeField]
    private Sprite errorableSprite;

    [SerializeField]
    private Sprite solidSprite;

    public GraphTrackLinesView(AnimationKeyframesView keyframesView,
            TimeStampView timeStampView,
            BotAnimationTrack animationTrack,
            UILineRenderer lineTemplate,
            AnimationTrackColors colors,
            Sprite errorableSprite,
            Sprite solidSprite)
    {
        this.keyframesView = keyframesView;
        this.timeStampView = timeStampView;
        this.animationTrack = animationTrack;
        this.lineTemplate = lineTemplate;
        this.colors = colors;
        this.errorableSprite = errorableSprite;
        this.solidSprite = solidSprite;
    }

    public void Draw()
    {
        int numKeyframes = animationTrack.keyframes.Count;

        // For example, with 20 Bezier segments per curve, each keyframe costs 160 vertices, so one
        // renderer holds floor(60000 / 160) = 375 keyframes, and 1000 keyframes need ceil(1000 /
        // 375) = 3 renderers. With no keyframes, 0 renderers are required and the whole pool is
        // destroyed.
        int vertexCountPerKeyframe = lineTemplate.BezierSegmentsPerCurve * 8;
        int keyframesPerRenderer = Mathf.FloorToInt((float)MAX_VTRX_PER_RENDERER / vertexCountPerKeyframe);
        int requiredRenderers = Mathf.CeilToInt((float)numKeyframes / keyframesPerRenderer);

        if (instantiatedRenderers.Count < requiredRenderers)
        {
            for (int i = instantiatedRenderers.Count; i < requiredRenderers; i++)
            {
                UILineRenderer newLineRenderer = Object.Instantiate(lineTemplate, lineTemplate.transform.parent);
                newLineRenderer.gameObject.SetActive(true);
                instantiatedRenderers.Add(newLineRenderer);
            }
        }
        else if (instantiatedRenderers.Count + 1 > requiredRenderers)
        {
            List<UILineRenderer> destroyList = new List<UILineRenderer>();
            for (int i = requiredRenderers; i < instantiatedRenderers.Count; i++)
            {
                destroyList.Add(instantiatedRenderers[i]);
            }
            // Renderers are collected first and destroyed afterwards, so the list is not changed
            // while it is being indexed.
            foreach (var lr in destroyList)
            {
                Object.Destroy(lr.gameObject);
                instantiatedRenderers.Remove(lr);
            }
        }

        UpdateColors();

        float? trackMaximumSpeed = null;

        // A speed limit is applied only to movement tracks that have no parentDimensionalTrack;
        // all other tracks get the solid sprite and no slope check.
        if(animationTrack is MovementAnimationTrack 
            && (animationTrack as MovementAnimationTrack).parentDimensionalTrack == null)
        {
            trackMaximumSpeed = animationTrack.GetAnimatableDriver().GetMaximumSpeedOfMoveInSeconds(
                animationTrack.GetAnimatableDriver().GetMinimumTarget(),
                animationTrack.GetAnimatableDriver().GetMaximumTarget()
            );
        }

        Vector2 yMinMax = (keyframesView as AnimationKeyframesView_Graph).yMinMaxPosition;
        float yRange = yMinMax.y - yMinMax.x;

        float maxValidSlope = 0f;
        bool invalidIfGreaterThanSlope = true;
        if (trackMaximumSpeed.HasValue)
        {
            // The driver's time for a full minimum-to-maximum move is mapped to an x distance. A
            // full y range spread over that distance is the steepest valid slope; for example, a
            // range of 200 over 100 gives 2. A distance of zero or less turns the check off.
            float pixelsPerSecond = timeStampView.GetRectTransformPositionFromPlaytime(trackMaximumSpeed.GetValueOrDefault(), true);
            if (pixelsPerSecond > 0f)
            {
                maxValidSlope = yRange / pixelsPerSecond;
                invalidIfGreaterThanSlope = true;
            }
            else
            {
                maxValidSlope = 0f;
                invalidIfGreaterThanSlope = false;
            }
        }
        else
        {
            invalidIfGreaterThanSlope = false;
        }

        for (int i = 0; i < requiredRenderers; i++)
        {
            instantiatedRenderers[i].sprite = invalidIfGreaterThanSlope ? errorableSprite : solidSprite;
            instantiatedRenderers[i].maxValidSlope = maxValidSlope;
            instantiatedRenderers[i].invalidIfGreaterThanSlope = invalidIfGreaterThanSlope;
            instantiatedRenderers[i].yMinMax = yMinMax;

            List<BotKeyframe> keyframes = new List<BotKeyframe>();
            // The loop runs one past the chunk size, so each renderer also takes the first
            // keyframe of the next chunk. For example, with 375 per renderer, renderer 0 gets
            // keyframes 0 to 375 and renderer 1 starts at 375.
            for (int j = 0; j < keyframesPerRenderer+1; j++)
            {
                if (j + (i * keyframesPerRenderer) >= numKeyframes) { break; }
                keyframes.Add(animationTrack.keyframes[j + (i * keyframesPerRenderer)]);
            }

            // Each segment adds three points (two control points and an end point) after a single
            // start point, so n keyframes give 3(n − 1) + 1 points.
            Vector2[] points = new Vector2[(keyframes.Count - 1) * 3 + 1];

            for (int j = 0; j < keyframes.Count - 1; j++)
            {
                if (j == 0)
                {
                    points[0] = new Vector2(timeStampView.GetRectTransformPositionFromFrame(keyframes[j].Frame) + AnimationKeyframesView_Graph.X_OFFSET, yMinMax.x + (keyframes[j] as MovementKeyframe).Movement * yRange);
                }

                // Control points use the same mapping as the graph handles: x is the time plus the
                // tangent's X in seconds, and y = min + (Movement + tangent.Y) × range. Every
                // keyframe is cast to MovementKeyframe.
                points[(j * 3) + 1] = new Vector2(
                    timeStampView.GetRectTransformPositionFromPlaytime((float)keyframes[j].Frame / animationTrack.parentClip.FPS + (keyframes[j] as MovementKeyframe).OutTangent.X, true) + AnimationKeyframesView_Graph.X_OFFSET,
                    yMinMax.x + (((keyframes[j] as MovementKeyframe).Movement) + (keyframes[j] as MovementKeyframe).OutTangent.Y) * yRange);
                points[(j * 3) + 2] = new Vector2(
                    timeStampView.GetRectTransformPositionFromPlaytime((float)keyframes[j + 1].Frame / animationTrack.parentClip.FPS + (keyframes[j + 1] as MovementKeyframe).InTangent.X, true) + AnimationKeyframesView_Graph.X_OFFSET,
                    yMinMax.x + (((keyframes[j + 1] as MovementKeyframe).Movement) + (keyframes[j + 1] as MovementKeyframe).InTangent.Y) * yRange);
                // The end point of this segment is also the start of the next one, which is why
                // only the first start point is written separately.
                points[(j * 3) + 3] = new Vector2(
                    timeStampView.GetRectTransformPositionFromFrame(keyframes[j + 1].Frame) + AnimationKeyframesView_Graph.X_OFFSET,
                    yMinMax.x + (((keyframes[j + 1] as MovementKeyframe).Movement)) * yRange);
            }
            instantiatedRenderers[i].Points = points;
        }
    }

    public void UpdateColors()
    {
        for (int i = 0; i < instantiatedRenderers.Count; i++)
        {
            // Every renderer in the pool gets the same primary colour for the track.
            instantiatedRenderers[i].color = colors.GetTrackColorsForTrack(animationTrack).primary;
        }
    }

    public void Destroy()
    {
        for (int i = 0; i < instantiatedRenderers.Count; i++)
        {
            Object.Destroy(instantiatedRenderers[i].gameObject);
        }
    }
}
