namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Starts the track's audio on its frame and plays it for length seconds.
    /// </summary>
    public class AudioKeyframe : BotKeyframe
    {
        public float length { get; set; }

        public AudioKeyframe(int frame, float length) : base(frame)
        {
            this.length = length;
        }
    }
}
