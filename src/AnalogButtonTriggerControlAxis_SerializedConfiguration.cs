/// <summary>
/// Serialized settings of the analog button trigger axis: which threshold crossing fires (press,
/// release or both) and the threshold itself. It reports one binding with an empty description, and
/// Clone copies both fields.
/// </summary>
public class AnalogButtonTriggerControlAxis_SerializedConfiguration : ILiveControlAxisSerializedConfiguration
{
    public enum ControlType
    {
        FireOnPress = 0,
        FireOnRelease = 1,
        FireOnBoth = 2,
    }

    public ControlType controlType;
    public float threshold;

    public ILiveControlAxisSerializedConfiguration Clone()
    {
        return new AnalogButtonTriggerControlAxis_SerializedConfiguration()
        {
            threshold = this.threshold,
            controlType = this.controlType
        };
    }

    public int GetNumberOfDisconnectedBindings()
    {
        return 1;
    }

    public string GetBindingDescription(int binding)
    {
        return "";
    }
}
