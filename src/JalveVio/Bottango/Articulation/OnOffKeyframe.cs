namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Switches its track on or off from its frame on.
    /// </summary>
    public class OnOffKeyframe : BotKeyframe
    {
        public bool on { get; set; }

        public OnOffKeyframe(int frame, bool on) : base(frame)
        {
            this.on = on;
        }
    }
}
