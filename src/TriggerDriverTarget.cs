/// <summary>
/// One firing of a trigger driver.
/// </summary>
public class TriggerDriverTarget : IAnimatableDriverTarget
{
    private readonly IAnimatableDriver driver;

    public TriggerDriverTarget(IAnimatableDriver driver)
    {
        this.driver = driver;
    }

    public IAnimatableDriver GetAnimatableDriver()
    {
        return driver;
    }
}
