// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class TriggerAnimationTrack : BotAnimationTrack
    {
        public TriggerAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
        }
    }
}
