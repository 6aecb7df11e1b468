/// <summary>
/// Holds the serialized settings of the analog button movement axis: the mapping mode, the
/// inversion flag, the min and max range, the incremental speed and the neutral value used by the
/// two-button mode. Clone copies every field into a new instance. The two-button modes report two
/// bindings, labelled Btn 1 for binding 0 and Btn 2 for any other index, while single-binding modes
/// give an empty description.
/// </summary>
public class AnalogButtonMovementControlAxis_SerializedConfiguration : ILiveControlAxisSerializedConfiguration
{
    public enum ControlType
    {
        Absolute = 0,
        RangedAbsolute = 1,
        TwoAnalogButton = 2,
        TwoAnalogButtonIncremental = 3
    }

    public ControlType controlType;
    public bool inverted;

    public float minRange;
    public float maxRange;
    public float speed;

    public float neutralTwoButton;

    public ILiveControlAxisSerializedConfiguration Clone()
    {
        return  new AnalogButtonMovementControlAxis_SerializedConfiguration()
            {
                controlType = this.controlType,
                inverted = this.inverted,
                minRange = this.minRange,
                maxRange = this.maxRange,
                speed = this.speed,
                neutralTwoButton = this.neutralTwoButton
            };
    }

    public int GetNumberOfDisconnectedBindings()
    {
        if (controlType == ControlType.TwoAnalogButton || controlType == ControlType.TwoAnalogButtonIncremental)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }

    public string GetBindingDescription(int binding)
    {
        if (GetNumberOfDisconnectedBindings() == 1)
        {
            return "";
        }
        if (binding == 0)
        {
            return "Btn 1";
        }
        return "Btn 2";
    }
}
