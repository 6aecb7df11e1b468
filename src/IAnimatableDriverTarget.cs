/// <summary>
/// A state for one driver to express: a movement, an on/off state or a trigger.
/// </summary>
public interface IAnimatableDriverTarget
{
    IAnimatableDriver GetAnimatableDriver();
}
