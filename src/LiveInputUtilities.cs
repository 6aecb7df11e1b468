// SHELL: the rest of LiveInputUtilities is written by the live input issue (6).
/// <summary>
/// Input helpers shared by the control maps and axes.
/// </summary>
public static class LiveInputUtilities
{
    public enum ControlValueType
    {
        SignedAnalog,
        Analog,
        Digital
    }
}
