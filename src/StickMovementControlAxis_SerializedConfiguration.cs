/// <summary>
/// Settings for the stick movement axis: the stick's full travel spans minRange to maxRange, and
/// min can exceed max to invert the direction.
/// </summary>
public class StickMovementControlAxis_SerializedConfiguration : ILiveControlAxisSerializedConfiguration
{
    public float minRange;
    public float maxRange;

    public ILiveControlAxisSerializedConfiguration Clone()
    {
        return new StickMovementControlAxis_SerializedConfiguration() { minRange = minRange, maxRange = maxRange };
    }

    public int GetNumberOfDisconnectedBindings()
    {
        return 1;
    }

    /// <summary>
    /// There is only one binding, so it needs no label.
    /// </summary>
    public string GetBindingDescription(int binding)
    {
        return "";
    }
}
