/*
 * Serializable settings for the digital button movement axis: control type, range limits, neutral
 * point and a speed percentage. The number of bindings it expects, and the label for each, follow
 * from the control type. The two-button types need two buttons labelled Btn 1 and Btn 2; the
 * single-button type needs one and gets an empty label.
 */
using static DigitalButtomMovementControlAxis_SerializedConfiguration;

public class DigitalButtomMovementControlAxis_SerializedConfiguration : ILiveControlAxisSerializedConfiguration
{
    public ControlType controlType;

    public float min;
    public float max;
    public float neutral;

    public float speed;

    /// <summary>
    /// A field-by-field copy, so a cloned map can change its settings independently.
    /// </summary>
    public ILiveControlAxisSerializedConfiguration Clone()
    {
        return new DigitalButtomMovementControlAxis_SerializedConfiguration()
            { controlType = controlType, min = min, max = max, neutral = neutral, speed = speed };
    }

    public int GetNumberOfDisconnectedBindings()
    {
        if (controlType == ControlType.TwoButtonIncremental || controlType == ControlType.TwoButtonReturnToNeutral)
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

        if(binding == 0)
        {
            return "Btn 1";
        }
        else
        {
            return "Btn 2";
        }
    }

    public enum ControlType
    {
        SingleButtonReturnToNeutral = 0,
        TwoButtonReturnToNeutral = 1,
        TwoButtonIncremental = 2,
    }
}
