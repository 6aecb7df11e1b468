namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// The track of a dimensional animatable such as a pose blend. Its dimensions are moved by
    /// movement tracks whose parentDimensionalTrack is this track, so it asks nothing itself.
    /// </summary>
    public class DimensionalAnimationTrack : BotAnimationTrack
    {
        public DimensionalAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            return null;
        }
    }
}
