namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A timed movement of one driver, in seconds from the start of the clip.
    /// </summary>
    public interface IMovementCurve
    {
        IAnimatableDriver GetAnimatableDriver();
        float GetStartTimeInSeconds();
        float GetDurrationInSeconds();
        /// <summary>
        /// Keeps only the part from start to end, with its shape. With moveStartToZero the kept
        /// part then starts at time 0.
        /// </summary>
        void Trim(float startTimeInSeconds, float endTimeInSeconds, bool moveStartToZero);
        bool FallsInRange(float startTimeInSeconds, float endTimeInSeconds);
        void OffsetStartTimeInMS(long offsetInMS);
    }
}
