/// <summary>
/// A piece of hardware registered on a driver board that an animatable drives.
/// </summary>
public interface IHardwareEffector
{
}
