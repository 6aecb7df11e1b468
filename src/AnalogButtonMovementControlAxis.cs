/*
 * Turns one or two analog button readings into a movement target for an animatable driver.
 * GetTarget reads the first bound action, and in the two-button modes also the second, then maps
 * the readings according to the configured control type. The result is wrapped in a
 * MovementDriverTarget, and onInputCallback fires when that target differs from the cached
 * pre-input target. CreateOrRestoreConfiguration has to run first, because GetTarget and
 * GetNumerOfExpectedBindings cast configuration to this axis's settings type. The incremental mode
 * keeps its position in lastIncrementalMovement between calls.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

public class AnalogButtonMovementControlAxis : AbstractControlAxis
{
    /// <summary>
    /// Running position for the incremental mode. Every GetTarget call overwrites it with its
    /// result, so switching into incremental mode resumes from whatever any mode last output.
    /// </summary>
    protected float lastIncrementalMovement = 0f;
    /// <summary>
    /// Units per second at a speed setting of 100, because speed acts as a percentage of this.
    /// </summary>
    protected float maxMovementPerSecond = 1f;
    /// <summary>
    /// Two-button modes need two bindings and the others need one, matching
    /// GetNumberOfDisconnectedBindings in the configuration.
    /// </summary>
    public override int GetNumerOfExpectedBindings()
    {
        AnalogButtonMovementControlAxis_SerializedConfiguration config = configuration as AnalogButtonMovementControlAxis_SerializedConfiguration;
        if (config.controlType == AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.TwoAnalogButton
            || config.controlType == AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.TwoAnalogButtonIncremental)
        {
            return 2;
        }
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        float targetMovement = 0f;
        float button1Value = inputActions[0].ReadValue<float>();
        AnalogButtonMovementControlAxis_SerializedConfiguration config = configuration as AnalogButtonMovementControlAxis_SerializedConfiguration;
        switch (config.controlType)
        {
            case AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.Absolute:
                if (config.inverted)
                {
                    // Inverted applies only in this mode; a reading of 0.25 gives 0.75.
                    targetMovement = 1f - button1Value;
                }
                else
                {
                    targetMovement = button1Value;
                }
                break;
            case AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.RangedAbsolute:
                // Mathf.Lerp clamps its factor to 0..1. With a range of 0.2..0.8, a reading of 0.5
                // gives 0.5 and a reading of 1 gives 0.8. Inverted is ignored here.
                targetMovement = Mathf.Lerp(config.minRange, config.maxRange, button1Value);
                break;
            case AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.TwoAnalogButton:
                // With no second action, or no bindings on it, the axis rests at the neutral
                // value.
                if (inputActions[1] == null || inputActions[1].bindings.Count == 0)
                {
                    targetMovement = config.neutralTwoButton;
                    break;
                }
                float button2Val = inputActions[1].ReadValue<float>();
                // Only the difference between the buttons counts: button 2 pushes toward maxRange
                // and button 1 toward minRange. With neutral 0.5, a range of 0..1, button 1 at 0.2
                // and button 2 at 0.8, the difference 0.6 gives Lerp(0.5, 1, 0.6) = 0.8. Equal
                // readings give neutral.
                if (button2Val > button1Value)
                {
                    float normalVal = button2Val - button1Value;
                    targetMovement = Mathf.Lerp(config.neutralTwoButton, config.maxRange, normalVal);
                }
                else if (button1Value > button2Val)
                {
                    float normalVal = button1Value - button2Val;
                    targetMovement = Mathf.Lerp(config.neutralTwoButton, config.minRange, normalVal);
                }
                else
                {
                    targetMovement = config.neutralTwoButton;
                }
                break;
            case AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.TwoAnalogButtonIncremental:
                if (inputActions[1] == null || inputActions[1].bindings.Count == 0)
                {
                    // Without a second binding, the target is the midpoint of the range, and that
                    // midpoint is also stored below as the running position.
                    targetMovement = Mathf.Lerp(config.minRange, config.maxRange, 0.5f);
                    break;
                }
                float btn2Value = inputActions[1].ReadValue<float>();
                float deltaTime = Time.deltaTime;
                float normalIncrement = 0f;
                // The sign flips with a reversed range, so button 2 always moves toward maxRange
                // and button 1 toward minRange, whichever of the two is larger.
                if (config.minRange <= config.maxRange)
                {
                    normalIncrement = (button1Value * -1f + btn2Value);
                }
                else
                {
                    normalIncrement = (button1Value + btn2Value*-1f);
                }
                // The step is scaled by frame time. With button 1 at 0, button 2 at 1, deltaTime
                // 0.02 and speed 100, the position grows by 0.02 per frame, which is one unit per
                // second; speed 50 halves that.
                lastIncrementalMovement += normalIncrement * maxMovementPerSecond * deltaTime * (config.speed/100f);
					
                // Mathf.Clamp needs its bounds ordered low then high, so a reversed range swaps
                // them.
                if (config.minRange > config.maxRange)
                {
                    lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, config.maxRange, config.minRange);
                }
                else
                {
                    lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, config.minRange, config.maxRange);
                }
                targetMovement = lastIncrementalMovement;

                break;
            default:
                targetMovement = 0;
                break;
        }
        lastIncrementalMovement = targetMovement;
        MovementDriverTarget newTarget = new MovementDriverTarget(driver, targetMovement);
        // The callback fires only when the new target differs, beyond float tolerance, from the
        // target cached before input was applied.
        if(onInputCallback!=null && !Mathf.Approximately((cachedPreInputTarget as MovementDriverTarget).targetMovement, newTarget.targetMovement))
        {
            onInputCallback.Invoke();
        }
        return newTarget;
    }

    /// <summary>
    /// Only analog controls can be rebound to this axis.
    /// </summary>
    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.Analog);
        return validControls;
    }

    /// <summary>
    /// A configuration of another axis type, or null, is replaced with defaults: absolute mode, not
    /// inverted, range 0..1, neutral 0.5 and speed 100.
    /// </summary>
    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        if (configuration != null && configuration is AnalogButtonMovementControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new AnalogButtonMovementControlAxis_SerializedConfiguration();
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).controlType = AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.Absolute;
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).inverted = false;
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).maxRange = 1f;
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).minRange = 0f;
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).neutralTwoButton = 0.5f;
            (this.configuration as AnalogButtonMovementControlAxis_SerializedConfiguration).speed = 100f;
        }
    }
}
