// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class AudioAnimationTrack : BotAnimationTrack
    {
        public AudioAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
        }
    }
}
