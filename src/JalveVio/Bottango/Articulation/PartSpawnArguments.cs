namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// How a part's view is spawned: under the view of the part's parent.
    /// </summary>
    public class PartSpawnArguments
    {
        public readonly Part parent;

        public PartSpawnArguments(Part parent)
        {
            this.parent = parent;
        }
    }
}
