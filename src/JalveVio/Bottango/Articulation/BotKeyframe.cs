namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A keyframe on a track at a frame of its clip. It gets its track when it is added to one.
    /// </summary>
    public abstract class BotKeyframe : ISelectable
    {
        public int Frame { get; set; }
        public BotAnimationTrack animationTrack { get; internal set; }

        protected BotKeyframe(int frame)
        {
            Frame = frame;
        }
    }
}
