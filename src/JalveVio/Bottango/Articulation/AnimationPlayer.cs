namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Plays the selected clip; its record area is the selected clip's.
    /// </summary>
    public class AnimationPlayer
    {
        private readonly AnimationManager animationManager;

        public AnimationPlayer(AnimationManager animationManager)
        {
            this.animationManager = animationManager;
        }

        public int RecordAreaStart => animationManager.selectedAnimationClip.recordAreaStart;
        public int RecordAreaEnd => animationManager.selectedAnimationClip.recordAreaEnd;
    }
}
