/*
 * Manages the two Bezier tangent handles and their guide lines for one movement keyframe on the
 * graph. Update creates clones of the handle and line templates the first time it runs. It then
 * shows or hides them according to the keyframe's handle type and whether it is the first or last
 * keyframe, places each handle with GetHandlePosition, and draws a line from the keyframe point to
 * it. Destroy removes the four clones, so it expects Update to have created them first.
 */
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.SunWukong;
using JalveVio.Bottango.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphHandleView
{
    public AnimationKeyframesView_Graph graphView;
    public MovementKeyframe keyframe;
    public KeyframeHandle handleIn;
    public KeyframeHandle handleOut;
    public UILineRenderer lineRendererIn;
    public UILineRenderer lineRendererOut;
    public UILineRenderer handleLineRendererTemplate;
    public KeyframeHandle handleTemplate;
    public TimeStampView timeStampView;

    /// <summary>
    /// The constructor only stores references; no objects are created until the first Update.
    /// </summary>
    public GraphHandleView(MovementKeyframe keyframe, AnimationKeyframesView_Graph graphView,  TimeStampView timeStampView, UILineRenderer lineTemplate, KeyframeHandle handleTemplate) 
    { 
        this.keyframe = keyframe; 
        this.graphView = graphView; 
        this.timeStampView = timeStampView;
        this.handleLineRendererTemplate = lineTemplate;
        this.handleTemplate = handleTemplate;
    }

    public void Destroy()
    {
        Object.Destroy(handleIn.gameObject);
        Object.Destroy(handleOut.gameObject);
        Object.Destroy(lineRendererIn.gameObject);
        Object.Destroy(lineRendererOut.gameObject);
    }

    public void Update()
    {
        // Each handle is cloned under its template's parent and told its keyframe and side, so a
        // drag on it reports which tangent to change.
        if (handleIn == null)
        {
            handleIn = Object.Instantiate(handleTemplate, handleTemplate.transform.parent);
            handleIn.keyframe = keyframe;
            handleIn.inTangent = true;
            lineRendererIn = Object.Instantiate(handleLineRendererTemplate, handleLineRendererTemplate.transform.parent);

        }
        if (handleOut == null)
        {
            handleOut = Object.Instantiate(handleTemplate, handleTemplate.transform.parent);
            handleOut.keyframe = keyframe;
            handleOut.inTangent = false;
            lineRendererOut = Object.Instantiate(handleLineRendererTemplate, handleLineRendererTemplate.transform.parent);
        }

        // When both sides are linear, everything is hidden and the method returns before any
        // positioning.
        if (keyframe.HandleType == MovementKeyframe.KeyframeHandleType.LinearBoth)
        {
            handleIn.gameObject.SetActive(false);
            handleOut.gameObject.SetActive(false);
            lineRendererIn.gameObject.SetActive(false);
            lineRendererOut.gameObject.SetActive(false);
            return;
        }
        
        // LinearIn hides the in side and LinearOut hides the out side. Any other handle type shows
        // both.
        if (keyframe.HandleType == MovementKeyframe.KeyframeHandleType.LinearIn)
        {
            handleIn.gameObject.SetActive(false);
            handleOut.gameObject.SetActive(true);
            lineRendererIn.gameObject.SetActive(false);
            lineRendererOut.gameObject.SetActive(true);
        }
        else if (keyframe.HandleType == MovementKeyframe.KeyframeHandleType.LinearOut)
        {
            handleIn.gameObject.SetActive(true);
            handleOut.gameObject.SetActive(false);
            lineRendererIn.gameObject.SetActive(true);
            lineRendererOut.gameObject.SetActive(false);
        }
        else
        {
            handleIn.gameObject.SetActive(true);
            handleOut.gameObject.SetActive(true);
            lineRendererIn.gameObject.SetActive(true);
            lineRendererOut.gameObject.SetActive(true);
        }
        
        // These checks run after the handle-type choice so they override it: the first keyframe
        // never shows an in handle and the last never shows an out handle.
        if (keyframe.animationTrack.KeyframeIsFirstKeyframe(keyframe))
        {
            handleIn.gameObject.SetActive(false);
            lineRendererIn.gameObject.SetActive(false);
        }
        if (keyframe.animationTrack.KeyframeIsLastKeyframe(keyframe))
        {
            handleOut.gameObject.SetActive(false);
            lineRendererOut.gameObject.SetActive(false);
        }


        Vector2 keyframePosition = graphView.GetKeyframePosition(keyframe);

        if (handleIn != null)
        {
            // Positioning is skipped only for a linear in side. A handle hidden because its
            // keyframe is first is still moved, and its line points are still updated.
            if (keyframe.HandleType != MovementKeyframe.KeyframeHandleType.LinearIn)
            {
                (handleIn.transform as RectTransform).anchoredPosition = GetHandlePosition(keyframe, true);

                // Each guide line is a fresh array of two points, from the keyframe position to
                // the handle it was just moved to.
                lineRendererIn.Points = new Vector2[2];
                lineRendererIn.Points[0] = keyframePosition;
                lineRendererIn.Points[1] = (handleIn.transform as RectTransform).anchoredPosition;
            }
        }

        if (handleOut != null)
        {
            if (keyframe.HandleType != MovementKeyframe.KeyframeHandleType.LinearOut)
            {
                (handleOut.transform as RectTransform).anchoredPosition = GetHandlePosition(keyframe, false);

                lineRendererOut.Points = new Vector2[2];
                lineRendererOut.Points[0] = keyframePosition;
                lineRendererOut.Points[1] = (handleOut.transform as RectTransform).anchoredPosition;
            }
        }
    }

    /// <summary>
    /// The x position is the keyframe's time plus the tangent's X offset in seconds, mapped through
    /// the timestamp view. yScale is 1 / range, so dividing by it multiplies by the range: y = min
    /// + (Movement + tangent.Y) × range. For example, with yMinMax (10, 210), Movement 0.5 and
    /// tangent.Y 0.1, y = 10 + 0.6 × 200 = 130. The argument is cast to MovementKeyframe.
    /// </summary>
    public virtual Vector2 GetHandlePosition(BotKeyframe keyframe, bool inTangent)
    {
        MovementKeyframe movementKeyframe = keyframe as MovementKeyframe;
        float frameTime = (float)keyframe.Frame / keyframe.animationTrack.parentClip.FPS;
        float yScale = 1f / (graphView.yMinMaxPosition.y - graphView.yMinMaxPosition.x);

        if (inTangent)
        {
            float xPos = timeStampView.GetRectTransformPositionFromPlaytime(frameTime + movementKeyframe.InTangent.X, true);
            float yPos = (movementKeyframe.Movement + movementKeyframe.InTangent.Y) / yScale + graphView.yMinMaxPosition.x;
            // The offset matches the one GraphTrackLinesView adds, so the handles line up with the
            // drawn curve.
            return new Vector2(xPos + AnimationKeyframesView_Graph.X_OFFSET, yPos);
        }
        else
        {
            float xPos = timeStampView.GetRectTransformPositionFromPlaytime(frameTime + movementKeyframe.OutTangent.X, true);
            float yPos = (movementKeyframe.Movement + movementKeyframe.OutTangent.Y) / yScale + graphView.yMinMaxPosition.x;
            return new Vector2(xPos + AnimationKeyframesView_Graph.X_OFFSET, yPos);
        }
    }
}
