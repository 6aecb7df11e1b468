/*
 * Turns a button reading into one-shot trigger targets, firing on the call where the reading
 * crosses the threshold upward, downward or either way, depending on the configured control type.
 * GetTarget returns a TriggerDriverTarget and invokes onInputCallback only on those calls, and
 * returns null otherwise.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

public class AnalogButtonTriggerControlAxis : AbstractControlAxis
{
    /// <summary>
    /// Pressed state from the previous call. Each call compares against it to find an edge and then
    /// updates it, even when nothing fires.
    /// </summary>
    private bool wasPressed = false;
    public override int GetNumerOfExpectedBindings()
    {
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        // Only a reading strictly above the threshold counts as pressed.
        bool isPressed = inputActions[0].ReadValue<float>() > (configuration as AnalogButtonTriggerControlAxis_SerializedConfiguration).threshold;
        bool fireTarget = false;
        switch ((configuration as AnalogButtonTriggerControlAxis_SerializedConfiguration).controlType)
        {
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnPress:
                if (isPressed && !wasPressed)
                {
                    fireTarget = true;
                }
                break;
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnRelease:
                if (!isPressed && wasPressed)
                {
                    fireTarget = true;
                }
                break;
            case AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType.FireOnBoth:
                // Any change of state fires, so one press and release gives two triggers.
                if (isPressed != wasPressed)
                {
                    fireTarget = true;
                }
                break;
            default:
                break;
        }
        wasPressed = isPressed;
        if (fireTarget)
        {
            if (onInputCallback != null)
            {
                onInputCallback.Invoke();
            }

            return new TriggerDriverTarget(driver);
        }

        // Callers must accept null, which means no trigger on this call.
        return null;
    }

    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.Analog);
        validControls.Add(LiveInputUtilities.ControlValueType.Digital);
        return validControls;
    }

    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        if (configuration != null && configuration is AnalogButtonTriggerControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            // Only the threshold is set; controlType keeps its zero default, which is FireOnPress.
            this.configuration = new AnalogButtonTriggerControlAxis_SerializedConfiguration();
            (this.configuration as AnalogButtonTriggerControlAxis_SerializedConfiguration).threshold = 0.5f;
        }
    }
}
