// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class OnOffAnimationTrack : BotAnimationTrack
    {
        public OnOffAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
        }
    }
}
