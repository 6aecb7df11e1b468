// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class AnimationManager
    {
        public static AnimationManager Instance { get; private set; }
        public BotAnimationClip selectedAnimationClip { get; private set; }
    }
}
