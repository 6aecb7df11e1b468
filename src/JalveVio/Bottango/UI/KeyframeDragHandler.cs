namespace JalveVio.Bottango.UI
{
    using System.Collections.Generic;
    using Articulation;
    using UnityEngine;

    /// <summary>
    /// Moves the selected keyframes while a keyframe or marker is dragged: by whole frames across,
    /// and movement keyframes by value when the dragged keyframe has a value and is dragged up or
    /// down. The whole drag is one undoable step.
    /// </summary>
    public class KeyframeDragHandler : MonoBehaviour
    {
        public static KeyframeDragHandler Instance { get; private set; }

        [SerializeField] private TimeStampView timeStampView;
        [SerializeField] private AnimationKeyframesView_Graph graphView;

        private List<(KeyframeEditedCommandState editState, int frame, float movement)> dragged;
        private Vector2 startPosition;
        private float startValue;
        private bool valueDrag;
        private int frameOffset;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// timeOnly drags (audio blocks) and drags without a track value (master markers) never
        /// change values.
        /// </summary>
        public void HandleDragStart(Vector2 localPosition, bool timeOnly, int frame, float trackValue = float.NaN)
        {
            dragged = new List<(KeyframeEditedCommandState, int, float)>();
            foreach (ISelectable selectable in StudioSelectionManager.Instance.KeyframeSelectionSet.GetSelection())
            {
                if (selectable is BotKeyframe keyframe)
                {
                    dragged.Add((new KeyframeEditedCommandState(keyframe), keyframe.Frame, keyframe is MovementKeyframe movementKeyframe ? movementKeyframe.Movement : 0f));
                }
            }
            startPosition = localPosition;
            startValue = trackValue;
            valueDrag = !timeOnly && !float.IsNaN(trackValue);
            frameOffset = 0;
        }

        public void HandleDrag(Vector2 localPosition)
        {
            int newFrameOffset = Mathf.RoundToInt((localPosition.x - startPosition.x) / timeStampView.GetRectTransformPositionFromFrame(1));
            // An offset taking a keyframe out of the clip or onto a keyframe that is not dragged
            // is not taken: the last one stays.
            if (dragged.TrueForAll(drag => FrameIsFree(drag.editState.GetKeyframe(), drag.frame + newFrameOffset)))
            {
                frameOffset = newFrameOffset;
            }
            float valueOffset = 0f;
            if (valueDrag)
            {
                Vector2 yMinMax = graphView.yMinMaxPosition;
                valueOffset = Mathf.Clamp01(startValue + (localPosition.y - startPosition.y) / (yMinMax.y - yMinMax.x)) - startValue;
            }

            HashSet<BotAnimationTrack> tracks = new HashSet<BotAnimationTrack>();
            foreach (var drag in dragged)
            {
                BotKeyframe keyframe = drag.editState.GetKeyframe();
                keyframe.Frame = drag.frame + frameOffset;
                if (keyframe is MovementKeyframe movementKeyframe)
                {
                    movementKeyframe.Movement = Mathf.Clamp01(drag.movement + valueOffset);
                }
                tracks.Add(keyframe.animationTrack);
            }
            foreach (BotAnimationTrack track in tracks)
            {
                track.KeyframesChanged();
            }
        }

        public void HandleDragEnd()
        {
            List<ICommandState> changed = new List<ICommandState>();
            foreach (var drag in dragged)
            {
                if (drag.editState.RecordNewValues())
                {
                    changed.Add(drag.editState);
                }
            }
            if (changed.Count > 0)
            {
                StudioUndo.Instance.RegisterCommandState(new MultipleCommandWrapper(changed, "Move keyframes"));
            }
        }

        private bool FrameIsFree(BotKeyframe keyframe, int frame)
        {
            return frame >= 0 && frame <= keyframe.animationTrack.parentClip.durationInFrames
                && !keyframe.animationTrack.keyframes.Exists(other => other.Frame == frame && !dragged.Exists(drag => drag.editState.GetKeyframe() == other));
        }
    }
}
