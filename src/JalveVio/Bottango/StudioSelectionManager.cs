namespace JalveVio.Bottango
{
    /// <summary>
    /// The studio's selection sets: keyframes, parts, animation tracks and animation makers.
    /// </summary>
    public class StudioSelectionManager
    {
        public static StudioSelectionManager Instance { get; private set; }

        public SelectionSet KeyframeSelectionSet { get; } = new SelectionSet();
        public SelectionSet PartSelectionSet { get; } = new SelectionSet();
        public SelectionSet AnimationTrackSelectionSet { get; } = new SelectionSet();
        public SelectionSet AnimationMakerSelectionSet { get; } = new SelectionSet();

        public StudioSelectionManager()
        {
            Instance = this;
        }
    }
}
