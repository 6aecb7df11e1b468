namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// How the movements sent to the drivers are put together.
    /// </summary>
    public static class MovementManager
    {
        /// <summary>
        /// How new movement joins the movement already running on the drivers.
        /// </summary>
        public enum MergeType
        {
            /// <summary>
            /// The new movement takes over its own drivers; the other drivers keep theirs.
            /// </summary>
            MergeNewCurvesIntoExistingSequence
        }
    }
}
