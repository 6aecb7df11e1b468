namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// An animatable moved over several dimensions at once, such as a pose blend.
    /// </summary>
    public interface IDimensionalAnimatable
    {
        int GetNumberOfTotalDimensions();
        List<int> GetAnimatableDimensionIndexes();
        string GetDimensionDescription(int dimensionIndex);
    }
}
