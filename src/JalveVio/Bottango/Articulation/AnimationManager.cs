namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// The selected clip and frame, the soloed tracks and the player.
    /// </summary>
    public class AnimationManager
    {
        public static AnimationManager Instance { get; private set; }

        public BotAnimationClip selectedAnimationClip { get; set; }
        public int SelectedFrame { get; set; }
        public AnimationSoloTracks soloTracks { get; private set; }
        public AnimationPlayer animationPlayer { get; private set; }

        public AnimationManager()
        {
            Instance = this;
            soloTracks = new AnimationSoloTracks();
            animationPlayer = new AnimationPlayer(this);
        }
    }
}
