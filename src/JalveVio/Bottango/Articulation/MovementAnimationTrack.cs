// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class MovementAnimationTrack : BotAnimationTrack
    {
        public MovementAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
        }
    }
}
