/*
 * Draws an audio keyframe as a bar that spans the clip's playing time, cut short at the next
 * keyframe or at the end of the animation clip, with a waveform inside it. Configure takes its
 * expanded state from the tracks view and then draws. UpdatePosition stores the target through the
 * base class and then redraws the width and reapplies the expansion, which places the bar
 * vertically from that stored target. Drags start with a flag of true and a value of 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using JalveVio.Bottango.UI;
using JalveVio.Bottango.Articulation;
using System;
using UnityEngine.UI;
using JalveVio.Bottango;
using System.Linq;

public class AnimationKeyframeViewAudio : AnimationKeyframeView
{
    public TimeStampView timeStampView;
    public AnimationTracksView tracksView;
    public WaveformImageView waveformImageView;

    public float startSizeY;
    public float expandedSizeY;

    /// <summary>
    /// This holds the last applied expansion so that UpdatePosition can reapply it after redrawing.
    /// </summary>
    bool isExpanded;

    public override void Configure(BotKeyframe keyFrame)
    {
        base.Configure(keyFrame);

        // The view starts expanded only when the tracks view lists this keyframe's track as
        // expanded.
        SetExpanded(tracksView.GetExpandedTracks().Contains(keyFrame.animationTrack));
        DrawAudioView();
    }

    public void DrawAudioView()
    {
        // The length is treated as seconds because it is added to Frame / FPS. When the effector
        // reports an error, the length becomes 0, so the bar spans no playing time.
        float length = (keyframe as AudioKeyframe).length;
        if ((keyframe.animationTrack.GetAnimatableDriver().GetAnimatable() as BotAudioEffector).hasError)
        {
            length = 0;
        }

        float startScreenPosition = timeStampView.GetRectTransformPositionFromFrame(keyframe.Frame);
        // For example, at frame 60 with 30 FPS and a length of 3, the end playtime is 2 + 3 = 5
        // seconds.
        float endPlaytime = ((float)keyframe.Frame / keyframe.animationTrack.parentClip.FPS) + length;
        float endScreenPosition = timeStampView.GetRectTransformPositionFromPlaytime(endPlaytime, true);

        BotKeyframe nextKeyframe = keyframe.animationTrack.GetKeyframeAfterKeyframe(keyframe);

        int fps = keyframe.animationTrack.parentClip.FPS;
        // This uses the same formula as endPlaytime and is the time at which the audio finishes.
        float nextPosition = (float)keyframe.Frame / fps + length;

        if (nextKeyframe != null)
        {
            // A negative value means the audio would run past the next keyframe, so the bar ends
            // at that keyframe instead. Using the example above, a next keyframe at frame 120 (4
            // s) gives 4 − 5 = −1, so the bar is cut back to 4 s.
            float availableLength = (float)nextKeyframe.Frame / fps - nextPosition;
            if(availableLength < 0)
            {
                endScreenPosition = timeStampView.GetRectTransformPositionFromFrame(nextKeyframe.Frame);
            }
        }
        else//its the last keyframe
        {
            // For the last keyframe, the bar is cut at the clip duration instead. For example, a
            // duration of 90 frames at 30 FPS gives 3 s, so audio ending at 5 s is cut to 3 s.
            if (nextPosition > (float)keyframe.animationTrack.parentClip.durationInFrames / fps)
            {
                endScreenPosition = timeStampView.GetRectTransformPositionFromPlaytime((float)keyframe.animationTrack.parentClip.durationInFrames / fps, true);
            }
        }

        // Only the width changes here; the height is left to SetExpanded.
        float sizeX = endScreenPosition - startScreenPosition;
        (transform as RectTransform).sizeDelta = new Vector2(sizeX, (transform as RectTransform).sizeDelta.y);


        // The waveform is refreshed only when the effector has no error; otherwise the image view
        // keeps whatever data it held before.
        if (!(keyframe.animationTrack.animatable as BotAudioEffector).hasError)
        {
            waveformImageView.SetData((keyframe.animationTrack.animatable as BotAudioEffector).audioClip, keyframe as AudioKeyframe);
        }
    }

    public override void UpdatePosition(Vector2 targetAnchoredPosition)
    {
        base.UpdatePosition(targetAnchoredPosition);
        // The redraw must run before SetExpanded, which places the bar from the
        // targetAnchoredPosition the base call has just stored.
        DrawAudioView();
        SetExpanded(isExpanded);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, null, out localPosition);
        KeyframeDragHandler.Instance.HandleDragStart(localPosition, true, keyframe.Frame, 0f);
    }

    public override void SetExpanded(bool isExpanded)
    {
        base.SetExpanded(isExpanded);

        // When collapsed, the bar uses the start height and sits exactly at the target y.
        float newSizeY = startSizeY;
        float newPositionY = targetAnchoredPosition.y;
        if (isExpanded)
        {
            // For example, with a target y of 100, a start height of 20 and an expanded height of
            // 60, the new y is 100 − (60 − 20) / 2 = 80.
            newSizeY = expandedSizeY;

            //we want our position to be the top edge of the "collapsed" sprite, and grow downwards, so need an offset here
            newPositionY = targetAnchoredPosition.y - ((expandedSizeY - startSizeY) / 2);
        }

        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, newSizeY);
        // Only y is replaced; the current anchored x is kept as it is.
        Vector2 startPosition = (transform as RectTransform).anchoredPosition;
        startPosition.y = newPositionY;
        (transform as RectTransform).anchoredPosition = startPosition;

        this.isExpanded = isExpanded;
    }
}
