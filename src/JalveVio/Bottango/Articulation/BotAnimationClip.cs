// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public class BotAnimationClip
    {
        public int FPS = 30;
        public int recordAreaStart;
        public int recordAreaEnd;
    }
}
