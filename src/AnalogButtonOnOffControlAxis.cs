/*
 * Turns one analog or digital button reading into an on/off target by comparing it with a
 * threshold, either holding the state while pressed or flipping it on each press. GetTarget wraps
 * the result and fires onInputCallback when the on state differs from the cached pre-input target.
 * The toggle mode keeps its state in two fields between calls, so a press that starts and ends
 * between two calls is not seen.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

public class AnalogButtonOnOffControlAxis : AbstractControlAxis
{
    /// <summary>
    /// Current toggled state; only the toggle mode reads or changes it.
    /// </summary>
    private bool lastOn = false;
    /// <summary>
    /// Latched when a press toggles, so holding the button above the threshold toggles once rather
    /// than on every call.
    /// </summary>
    private bool pressed = false;
    public override int GetNumerOfExpectedBindings()
    {
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        OnOffDriverTarget newTarget = GetOnOffTarget(driver);
        if(onInputCallback!= null && newTarget.on != (cachedPreInputTarget as OnOffDriverTarget).on)
        {
            onInputCallback.Invoke();
        }
        return newTarget;
    }

    private OnOffDriverTarget GetOnOffTarget(IAnimatableDriver driver)
    {
        float val = inputActions[0].ReadValue<float>();
        switch ((configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).controlType)
        {
            case AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType.Hold:
                if ((configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).inverted)
                {
                    // Readings strictly above the threshold count as pressed, so with a threshold
                    // of 0.5 a reading of exactly 0.5 counts as released. Inverted swaps the
                    // output.
                    if (val > (configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).threshold)
                    {
                        return new OnOffDriverTarget(driver, false);
                    }
                    else
                    {
                        return new OnOffDriverTarget(driver, true);
                    }
                }
                else
                {
                    if (val > (configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).threshold)
                    {
                        return new OnOffDriverTarget(driver, true);
                    }
                    else
                    {
                        return new OnOffDriverTarget(driver, false);
                    }
                }
            case AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType.Toggle:
                if (val > (configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).threshold && !pressed)
                {
                    lastOn = !lastOn;
                    pressed = true;
                }
                else if (val < (configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).threshold)
                {
                    pressed = false;
                }
                return new OnOffDriverTarget(driver, lastOn);
            default:
                // Any other control type reports off.
                return new OnOffDriverTarget(driver, false);
        }
    }

    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        // A mismatched or null configuration is replaced with hold mode, not inverted, and a
        // threshold of 0.5.
        if (configuration != null && configuration is AnalogButtonOnOffControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new AnalogButtonOnOffControlAxis_SerializedConfiguration();
            (this.configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).inverted = false;
            (this.configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).threshold = 0.5f;
            (this.configuration as AnalogButtonOnOffControlAxis_SerializedConfiguration).controlType = AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType.Hold;
        }
    }

    /// <summary>
    /// Both analog and digital controls can be bound.
    /// </summary>
    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.Analog);
        validControls.Add(LiveInputUtilities.ControlValueType.Digital);
        return validControls;
    }
}
