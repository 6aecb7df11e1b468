namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Fires its track's trigger on its frame.
    /// </summary>
    public class TriggerKeyframe : BotKeyframe
    {
        public TriggerKeyframe(int frame) : base(frame)
        {
        }
    }
}
