namespace JalveVio.Bottango.UI
{
    using Articulation;
    using Core.Events;
    using UnityEngine;

    /// <summary>
    /// Maps frames and playtimes of the selected clip to x positions on the timeline under the
    /// current zoom. Time 0 sits at x 0.
    /// </summary>
    public class TimeStampView : MonoBehaviour
    {
        [SerializeField] private float pixelsPerSecond = 100f;

        public float zoom { get; private set; } = 1f;

        public void SetZoom(float zoom)
        {
            this.zoom = zoom;
            EventsManager.Instance.SendEvent(new UIEvent_AnimationTimeFrameZoomChanged());
        }

        public float GetRectTransformPositionFromFrame(int frame)
        {
            return GetRectTransformPositionFromPlaytime((float)frame / AnimationManager.Instance.selectedAnimationClip.FPS, true);
        }

        /// <summary>
        /// Zoomed positions follow the current zoom; unzoomed ones are at zoom 1.
        /// </summary>
        public float GetRectTransformPositionFromPlaytime(float playtimeInSeconds, bool zoomed)
        {
            return playtimeInSeconds * pixelsPerSecond * (zoomed ? zoom : 1f);
        }

        public float GetPlaytimeFromRectTransformPosition(float position)
        {
            return position / (pixelsPerSecond * zoom);
        }

        /// <summary>
        /// The frame's place along the whole clip, from 0 at its start to 1 at its end.
        /// </summary>
        public float GetNormalizedPositionOfFrame(int frame)
        {
            return Mathf.InverseLerp(0f, AnimationManager.Instance.selectedAnimationClip.durationInFrames, frame);
        }
    }
}
