using System.Collections.Generic;

/// <summary>
/// Turns a digital button into an on/off target, while held or as a toggle, optionally inverted.
/// It shares the analog on/off configuration, so the mode survives a rebind between the two
/// kinds; a digital button reads 0 or 1, so any value above 0 is a press.
/// </summary>
public class DigitalButtonOnOffControlAxis : AbstractControlAxis
{
    private bool toggledOn = false;
    private bool wasPressed = false;

    public override int GetNumerOfExpectedBindings()
    {
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        AnalogButtonOnOffControlAxis_SerializedConfiguration config = configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration;
        bool pressed = inputActions[0].ReadValue<float>() > 0f;
        bool on = pressed;
        if (config.controlType == AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType.Toggle)
        {
            // Flips once per press, not on every frame the button is held.
            if (pressed && !wasPressed)
            {
                toggledOn = !toggledOn;
            }
            on = toggledOn;
        }
        wasPressed = pressed;

        OnOffDriverTarget newTarget = new OnOffDriverTarget(driver, on != config.inverted);
        if (onInputCallback != null && newTarget.on != (cachedPreInputTarget as OnOffDriverTarget).on)
        {
            onInputCallback.Invoke();
        }
        return newTarget;
    }

    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.Digital);
        return validControls;
    }

    /// <summary>
    /// Falls back to non-inverted Hold; the threshold default keeps the configuration valid for an
    /// analog control.
    /// </summary>
    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        if (configuration is AnalogButtonOnOffControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new AnalogButtonOnOffControlAxis_SerializedConfiguration()
            {
                controlType = AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType.Hold,
                threshold = 0.5f,
                inverted = false
            };
        }
    }
}
