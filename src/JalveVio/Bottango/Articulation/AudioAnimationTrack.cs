namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Audio keyframes of a BotAudioEffector, each starting its clip. Audio is not expressed
    /// through driver targets, so the track asks nothing of its driver.
    /// </summary>
    public class AudioAnimationTrack : BotAnimationTrack
    {
        public AudioAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            return null;
        }
    }
}
