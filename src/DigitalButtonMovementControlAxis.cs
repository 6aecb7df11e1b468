/*
 * Turns one or two digital buttons into a movement target that changes over time, keeping its
 * position in lastIncrementalMovement between calls. Each GetTarget call advances that position by
 * direction × maxMovementPerSecond × frame time × speed/100, with the direction and limits chosen
 * by the configured control type, and wraps the result in a MovementDriverTarget.
 * CreateOrRestoreConfiguration must run first, since it sets both the configuration and the
 * movement rate taken from the driver's full-range move time.
 */
using System.Collections.Generic;
using UnityEngine;

public class DigitalButtonMovementControlAxis : AbstractControlAxis
{
    /// <summary>
    /// Fraction of the full range moved per second at speed 100; it stays 1 unless the driver
    /// reports a full-range move time.
    /// </summary>
    protected float maxMovementPerSecond = 1;
    /// <summary>
    /// Current position carried between frames; it starts at 0 and is the value returned as the
    /// target.
    /// </summary>
    protected float lastIncrementalMovement;
    public override int GetNumerOfExpectedBindings()
    {
        DigitalButtomMovementControlAxis_SerializedConfiguration config = configuration as DigitalButtomMovementControlAxis_SerializedConfiguration;

        // Matches GetNumberOfDisconnectedBindings in the configuration: two buttons for the
        // two-button types, one otherwise.
        if (config.controlType == DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.TwoButtonIncremental ||
            config.controlType == DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.TwoButtonReturnToNeutral)
        {
            return 2;
        }
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        float targetMovement = 0f;
        DigitalButtomMovementControlAxis_SerializedConfiguration config = configuration as DigitalButtomMovementControlAxis_SerializedConfiguration;
        float input1 = inputActions[0].ReadValue<float>();
        float input2 = 0;

        // The second button is read only when its action exists and has at least one binding;
        // otherwise it counts as 0.
        if (inputActions[1] != null)
        {
            if (inputActions[1].bindings.Count > 0)
            {
                input2 = inputActions[1].ReadValue<float>();
            }
        }


        float step = Time.deltaTime;
        float movementAmount = 0f;

        switch (config.controlType)
        {
            case DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.SingleButtonReturnToNeutral:
                // With a single button, holding it drives the position up and releasing it drives
                // the position back down, every frame, within the configured range.
                if (input1 > 0)
                {
                    movementAmount = 1f;
                }
                else
                {
                    movementAmount = -1f;
                }

                // Example: a driver that needs 2 seconds for a full move gives a rate of 0.5, so
                // at speed 100 and 0.02 s per frame the step is 0.01.
                lastIncrementalMovement += movementAmount * maxMovementPerSecond * step * (config.speed / 100f);
                // Min and max may be given in either order; the clamp always uses the smaller one
                // as the lower bound.
                if (config.min > config.max)
                {
                    lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, config.max, config.min);
                }
                else
                {
                    lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, config.min, config.max);
                }
                break;

            case DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.TwoButtonReturnToNeutral:
                // Without a usable second button, the position is held unchanged.
                if (inputActions[1] == null || (inputActions[1] != null && inputActions[1].bindings.Count == 0))
                {
                    targetMovement = lastIncrementalMovement; break;
                }

                // Button 1 reading higher moves down and button 2 reading higher moves up; equal
                // inputs leave the direction at 0.
                if (input1 > input2)
                {
                    movementAmount = -1f;
                }
                else if (input2 > input1)
                {
                    movementAmount = 1f;
                }

                bool returnFromUp = false;
                bool returnFromDown = false;
                // With no direction, the position heads back toward neutral from whichever side it
                // is on.
                if (movementAmount == 0 && !Mathf.Approximately(lastIncrementalMovement, config.neutral))
                {
                    if (lastIncrementalMovement > config.neutral)
                    {
                        movementAmount = -1f;
                        returnFromDown = true;
                    }
                    else if (lastIncrementalMovement < config.neutral)
                    {
                        movementAmount = 1f;
                        returnFromUp = true;
                    }
                }

                lastIncrementalMovement += movementAmount * maxMovementPerSecond * step * (config.speed / 100f);

                // A return step is stopped at neutral so it cannot overshoot; for example, at
                // 0.505 with neutral 0.5 and a step of 0.01 it lands on 0.5, not 0.495.
                if(returnFromDown)
                {
                    if (lastIncrementalMovement < config.neutral)
                    {
                        lastIncrementalMovement = config.neutral;
                    }
                }
                else if(returnFromUp)
                {
                    if (lastIncrementalMovement > config.neutral)
                    {
                        lastIncrementalMovement = config.neutral;
                    }
                }
                else
                {
                    // Button-driven moves in this mode are clamped to 0..1 rather than to the
                    // configured min and max.
                    lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, 0, 1);
                }
                break;

            case DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.TwoButtonIncremental:
                if (inputActions[1] == null || (inputActions[1] != null && inputActions[1].bindings.Count == 0))
                {
                    targetMovement = lastIncrementalMovement; break;
                }

                // Movement happens only when exactly one button reads non-zero; both or neither
                // leave the position where it is.
                if (input1 > 0 && Mathf.Approximately(input2, 0))
                {
                    movementAmount = -1f;
                }
                else if (input2 > 0 && Mathf.Approximately(input1, 0))
                {
                    movementAmount = 1f;
                }

                lastIncrementalMovement += movementAmount * maxMovementPerSecond * step * (config.speed / 100f);
                lastIncrementalMovement = Mathf.Clamp(lastIncrementalMovement, 0, 1);
                break;
        }


        // Every mode, including the held-position cases, reports the stored position.
        targetMovement = lastIncrementalMovement;

        MovementDriverTarget targetToUse = new MovementDriverTarget(driver, targetMovement);

        // The input callback fires only when the new target differs from the target cached before
        // input began.
        if (onInputCallback != null)
        {
            if (!Mathf.Approximately(((MovementDriverTarget)cachedPreInputTarget).targetMovement, targetToUse.targetMovement))
            {
                onInputCallback();
            }
        }

        return targetToUse;
    }

    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        // The driver's time for a move from minimum to maximum target sets the rate; for example,
        // 4 seconds gives 0.25 of the range per second.
        float? maximumSpeedOfMove = controlMap.animatable.GetAnimatableDriver().GetMaximumSpeedOfMoveInSeconds(
            controlMap.animatable.GetAnimatableDriver().GetMinimumTarget(),
            controlMap.animatable.GetAnimatableDriver().GetMaximumTarget());
        if (maximumSpeedOfMove.HasValue)
        {
            maxMovementPerSecond = 1f / maximumSpeedOfMove.Value;
        }

        // A stored configuration is reused only if it is of this axis's type; otherwise defaults
        // apply: single button, range 0..1, neutral 0.5 and speed 100.
        if (configuration != null && configuration is DigitalButtomMovementControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new DigitalButtomMovementControlAxis_SerializedConfiguration();
            (this.configuration as DigitalButtomMovementControlAxis_SerializedConfiguration).controlType = DigitalButtomMovementControlAxis_SerializedConfiguration.ControlType.SingleButtonReturnToNeutral;
            (this.configuration as DigitalButtomMovementControlAxis_SerializedConfiguration).max = 1f;
            (this.configuration as DigitalButtomMovementControlAxis_SerializedConfiguration).min = 0f;
            (this.configuration as DigitalButtomMovementControlAxis_SerializedConfiguration).neutral = .5f;
            (this.configuration as DigitalButtomMovementControlAxis_SerializedConfiguration).speed = 100f;
        }
    }

    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> supportedTypes = new List<LiveInputUtilities.ControlValueType>();
        // Only digital controls are offered, which also limits the second binding of a
        // ControlMap_Movement that uses this axis.
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Digital);
        return supportedTypes;
    }
}
