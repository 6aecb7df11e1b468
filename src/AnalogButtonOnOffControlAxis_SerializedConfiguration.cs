/// <summary>
/// Serialized settings of the analog button on/off axis: hold or toggle mode, the threshold a
/// reading must exceed, and the inversion flag used by hold mode. It always reports one binding
/// with an empty description, and Clone copies all three fields.
/// </summary>
public class AnalogButtonOnOffControlAxis_SerializedConfiguration : ILiveControlAxisSerializedConfiguration
{
    public enum ControlType
    {
        Hold = 0,
        Toggle = 1
    }

    public ControlType controlType;
    public float threshold;
    public bool inverted;

    public ILiveControlAxisSerializedConfiguration Clone()
    {
        return new AnalogButtonOnOffControlAxis_SerializedConfiguration()
        {
            controlType = this.controlType,
            threshold = this.threshold,
            inverted = this.inverted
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
