using System.Collections.Generic;

/// <summary>
/// Fires a trigger target on the press, the release or both edges of a digital button, and null
/// on every other frame. It shares the analog trigger configuration, so the mode survives a rebind
/// between the two kinds; a digital button reads 0 or 1, so any value above 0 is a press.
/// </summary>
public class DigitalButtonTriggerControlAxis : AbstractControlAxis
{
    private bool wasPressed = false;

    public override int GetNumerOfExpectedBindings()
    {
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        bool isPressed = inputActions[0].ReadValue<float>() > 0f;
        bool fireTarget = false;
        switch ((configuration as AnalogButtonTriggerControlAxis_SerializedConfiguration).controlType)
        {
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnPress:
                fireTarget = isPressed && !wasPressed;
                break;
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnRelease:
                fireTarget = !isPressed && wasPressed;
                break;
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnBoth:
                fireTarget = isPressed != wasPressed;
                break;
        }
        wasPressed = isPressed;
        if (!fireTarget)
        {
            return null;
        }
        if (onInputCallback != null)
        {
            onInputCallback.Invoke();
        }
        return new TriggerDriverTarget(driver);
    }

    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.Digital);
        return validControls;
    }

    /// <summary>
    /// Falls back to firing on press; the threshold default keeps the configuration valid for an
    /// analog control.
    /// </summary>
    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        if (configuration is AnalogButtonTriggerControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new AnalogButtonTriggerControlAxis_SerializedConfiguration()
            {
                controlType = AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnPress,
                threshold = 0.5f
            };
        }
    }
}
