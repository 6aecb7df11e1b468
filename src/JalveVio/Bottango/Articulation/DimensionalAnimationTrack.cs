// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class DimensionalAnimationTrack : BotAnimationTrack
    {
        public DimensionalAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
        }
    }
}
