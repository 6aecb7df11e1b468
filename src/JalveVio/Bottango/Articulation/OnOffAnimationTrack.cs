namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// On/off keyframes: each state holds from its keyframe to the next. Before the first keyframe
    /// the first state holds.
    /// </summary>
    public class OnOffAnimationTrack : BotAnimationTrack
    {
        public OnOffAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            if (keyframes.Count == 0)
            {
                return null;
            }
            OnOffKeyframe inEffect = keyframes[0] as OnOffKeyframe;
            foreach (BotKeyframe keyframe in keyframes)
            {
                if (GetKeyframeTime(keyframe) <= playtimeInSeconds)
                {
                    inEffect = keyframe as OnOffKeyframe;
                }
            }
            return new OnOffDriverTarget(GetAnimatableDriver(), inEffect.on);
        }
    }
}
