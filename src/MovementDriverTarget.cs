/// <summary>
/// A normalized movement (0 to 1) for a driver.
/// </summary>
public class MovementDriverTarget : IAnimatableDriverTarget
{
    /// <summary>
    /// Fixed at construction; Clone passes the same reference on.
    /// </summary>
    private readonly IAnimatableDriver driver;
    /// <summary>
    /// Stored exactly as given; the constructor does not clamp it to 0 to 1.
    /// </summary>
    public float targetMovement { get; private set; }

    public MovementDriverTarget(IAnimatableDriver driver, float targetMovement)
    {
        this.driver = driver;
        this.targetMovement = targetMovement;
    }

    public IAnimatableDriver GetAnimatableDriver()
    {
        return driver;
    }

    /// <summary>
    /// Copies the movement value but shares the driver reference, so the original and the clone
    /// target the same driver.
    /// </summary>
    public MovementDriverTarget Clone()
    {
        return new MovementDriverTarget(driver, targetMovement);
    }
}
