using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine;

/// <summary>
/// The axis of a ControlMap_DimensionalMovement. It has no input of its own: it combines the
/// movement targets of the map's sub maps, one per animated dimension, into one target for the
/// dimensional animatable, and signals input when any dimension leaves the target taken before input.
/// </summary>
public class DimensionalMovementWrapperControlAxis : AbstractControlAxis
{
    public override int GetNumerOfExpectedBindings()
    {
        return inputActions.Count;
    }

    public override IAnimatableDriverTarget GetTarget(IAnimatableDriver driver)
    {
        ControlMap_DimensionalMovement map = controlMap as ControlMap_DimensionalMovement;
        // A dimension the animatable does not animate (Y of an X-only blend) stays where it is.
        List<float> movements = new List<float>((map.animatable.GetAnimatableDriver().GetCurrentTarget() as DimensionalDriverTarget).dimensionMovements);
        foreach (int i in (map.animatable as IDimensionalAnimatable).GetAnimatableDimensionIndexes())
        {
            movements[i] = (map.subMaps[i].GetTarget() as MovementDriverTarget).targetMovement;
        }

        DimensionalDriverTarget newTarget = new DimensionalDriverTarget(driver, movements);
        if (onInputCallback != null)
        {
            List<float> before = (cachedPreInputTarget as DimensionalDriverTarget).dimensionMovements;
            for (int i = 0; i < movements.Count; i++)
            {
                if (!Mathf.Approximately(before[i], movements[i]))
                {
                    onInputCallback.Invoke();
                    break;
                }
            }
        }
        return newTarget;
    }

    /// <summary>
    /// The sub maps are rebound themselves, so the wrapper accepts no control.
    /// </summary>
    public override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind()
    {
        return new List<LiveInputUtilities.ControlValueType>();
    }

    /// <summary>
    /// The sub maps keep their own axis configurations, so the wrapper only carries through what
    /// it was given.
    /// </summary>
    public override void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration)
    {
        this.configuration = configuration;
    }
}
