using System.Collections.Generic;

/// <summary>
/// A normalized movement (0 to 1) per dimension, in dimension order, for a dimensional driver.
/// </summary>
public class DimensionalDriverTarget : IAnimatableDriverTarget
{
    private readonly IAnimatableDriver driver;
    public List<float> dimensionMovements { get; private set; }

    public DimensionalDriverTarget(IAnimatableDriver driver, List<float> dimensionMovements)
    {
        this.driver = driver;
        this.dimensionMovements = dimensionMovements;
    }

    public IAnimatableDriver GetAnimatableDriver()
    {
        return driver;
    }
}
