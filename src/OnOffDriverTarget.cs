/// <summary>
/// An on or off state for a driver.
/// </summary>
public class OnOffDriverTarget : IAnimatableDriverTarget
{
    private readonly IAnimatableDriver driver;
    public bool on { get; private set; }

    public OnOffDriverTarget(IAnimatableDriver driver, bool on)
    {
        this.driver = driver;
        this.on = on;
    }

    public IAnimatableDriver GetAnimatableDriver()
    {
        return driver;
    }
}
