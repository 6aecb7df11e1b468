namespace JalveVio.Bottango.Articulation
{
    using UnityEngine;

    /// <summary>
    /// Trigger keyframes: the trigger fires on each keyframe's frame and at no other time.
    /// </summary>
    public class TriggerAnimationTrack : BotAnimationTrack
    {
        public TriggerAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            if (GetKeyframeFromFrame(Mathf.RoundToInt(playtimeInSeconds * parentClip.FPS)) == null)
            {
                return null;
            }
            return new TriggerDriverTarget(GetAnimatableDriver());
        }
    }
}
