namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A driver target taken at a playtime while recording.
    /// </summary>
    public class CurveGenerationSample
    {
        public readonly float playtimeInSeconds;
        public readonly IAnimatableDriverTarget target;

        public CurveGenerationSample(float playtimeInSeconds, IAnimatableDriverTarget target)
        {
            this.playtimeInSeconds = playtimeInSeconds;
            this.target = target;
        }
    }
}
