using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps a signed -1..1 control, such as a stick axis, onto the configured movement range; the
/// centered stick gives the middle of the range.
/// </summary>
public class StickMovementControlAxis : AbstractControlAxis
{
    public override int GetNumerOfExpectedBindings()
    {
        return 1;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        StickMovementControlAxis_SerializedConfiguration config = configuration as StickMovementControlAxis_SerializedConfiguration;
        float normalized = Mathf.InverseLerp(-1f, 1f, inputActions[0].ReadValue<float>());
        MovementDriverTarget newTarget = new MovementDriverTarget(driver, Mathf.Lerp(config.minRange, config.maxRange, normalized));
        if (onInputCallback != null && !Mathf.Approximately((cachedPreInputTarget as MovementDriverTarget).targetMovement, newTarget.targetMovement))
        {
            onInputCallback.Invoke();
        }
        return newTarget;
    }

    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        List<LiveInputUtilities.ControlValueType> validControls = new List<LiveInputUtilities.ControlValueType>();
        validControls.Add(LiveInputUtilities.ControlValueType.SignedAnalog);
        return validControls;
    }

    /// <summary>
    /// Keeps a matching configuration; otherwise the stick spans the full range 0 to 1.
    /// </summary>
    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        if (configuration is StickMovementControlAxis_SerializedConfiguration)
        {
            this.configuration = configuration;
        }
        else
        {
            this.configuration = new StickMovementControlAxis_SerializedConfiguration() { minRange = 0f, maxRange = 1f };
        }
    }
}
