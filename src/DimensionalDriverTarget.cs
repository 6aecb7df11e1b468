using System.Collections.Generic;

/// <summary>
/// A normalized movement (0 to 1) per dimension for the driver of a dimensional animatable, in
/// dimension order.
/// </summary>
public class DimensionalDriverTarget : IAnimatableDriverTarget
{
    private readonly IAnimatableDriver driver;
    public List<float> movements { get; private set; }

    public DimensionalDriverTarget(IAnimatableDriver driver, List<float> movements)
    {
        this.driver = driver;
        this.movements = movements;
    }

    public IAnimatableDriver GetAnimatableDriver()
    {
        return driver;
    }
}
