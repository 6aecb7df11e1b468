/*
 * Combines one ControlMap_Movement per dimension of a dimensional animatable into a single control
 * map, where a sub map's position in the list is its dimension index. Overall binding indexes come
 * two per sub map, so 2k and 2k+1 belong to sub map k, and each binding call is translated into a
 * sub map index plus a local index before it is forwarded. UpdateAxisState refreshes every sub map
 * first. It then creates a DimensionalMovementWrapperControlAxis when all animatable dimensions
 * report a device, or saves its configuration and disposes it when any does not. Clone and Dispose
 * keep the serialized axis configuration, so settings survive the axis being torn down and
 * rebuilt.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Drives a multi-dimensional animatable with one ControlMap_Movement per dimension, in dimension
/// order, and wraps them in a single control axis that exists only while every animated sub map has a
/// connected device.
/// </summary>
public class ControlMap_DimensionalMovement : ILiveControlMap
{
    /// <summary>
    /// Serialized reference to the animatable; the code casts it to IDimensionalAnimatable wherever
    /// dimensions are counted or described.
    /// </summary>
    [JsonProperty]
    public IAnimatable animatable { get; protected set; }
    [JsonIgnore]
    public ILiveControlAxis liveControlAxis => controlAxis;

    /// <summary>
    /// Null whenever some animatable dimension has no connected device; it is created and disposed
    /// only by UpdateAxisState, InstantiateLiveControlAxis and Dispose.
    /// </summary>
    [JsonIgnore]
    protected DimensionalMovementWrapperControlAxis controlAxis;
    /// <summary>
    /// Callback handed to Rebind, held until the sub map reports completion and cleared afterwards
    /// or on CancelRebind.
    /// </summary>
    [JsonIgnore]
    private Action remapCachedOnComplete;
    /// <summary>
    /// Saved axis settings, refreshed from the live axis when it is created and before each
    /// dispose, so a rebuilt axis starts with the same settings.
    /// </summary>
    [JsonProperty]
    protected ILiveControlAxisSerializedConfiguration controlAxisSerializedConfiguration;

    public bool DeviceConnected
    {
        get
        {
            // Only dimensions the animatable reports as animatable are checked, so an unused
            // dimension without a device does not block the wrapper axis; with no such dimensions
            // the result is true.
            foreach (int i in (animatable as IDimensionalAnimatable).GetAnimatableDimensionIndexes())
            {
                if (!subMaps[i].DeviceConnected)
                {
                    return false;
                }
            }
            return true;
        }
    }

    [JsonIgnore]
    public bool Live => live;
    [JsonProperty]
    protected bool live = true;

    /// <summary>
    /// A sub map's index in this list is its dimension index, and overall binding indexes are
    /// derived from it, so reordering the list shifts which bindings belong to which dimension.
    /// </summary>
    [JsonProperty]
    public List<ControlMap_Movement> subMaps = new List<ControlMap_Movement>();

    public ILiveControlMap Clone()
    {
        // The copy shares the animatable reference but gets cloned sub maps and a cloned axis
        // configuration; InitAsRestored then builds its axis if devices are present.
        ControlMap_DimensionalMovement cloned = new ControlMap_DimensionalMovement();
        cloned.animatable = this.animatable;
        cloned.live = this.live;
        List<ControlMap_Movement> clonedSubMaps = new List<ControlMap_Movement>();
        foreach (ControlMap_Movement subMap in subMaps)
        {
            clonedSubMaps.Add(subMap.Clone() as ControlMap_Movement);
        }
        cloned.subMaps = clonedSubMaps;
        if (controlAxisSerializedConfiguration != null)
        {
            cloned.controlAxisSerializedConfiguration = controlAxisSerializedConfiguration.Clone();
        }

        cloned.InitAsRestored();
        return cloned;
    }


    /// <summary>
    /// Get all the binding indexes on this control map. This is the overall binding index spanning all SubControlMaps, so its unique to this control maps.
    /// For a single dimensional ControlMap, this will return [0,1]
    /// for a 3 dimensional ControlMap, this will return [0,1,2,3,4,5]
    /// </summary>
    public virtual List<int> GetAllBindingIndexes(bool completeOnly)
    {
        List<int> allBindings = new List<int>();

        // With completeOnly, only animatable dimensions are collected; otherwise every dimension
        // from 0 up to the total count is collected.
        List<int> dimensionIndexesToCheck = new List<int>();
        if (completeOnly)
        {
            dimensionIndexesToCheck = (animatable as IDimensionalAnimatable).GetAnimatableDimensionIndexes();
        }
        else
        {
            for (int i = 0; i < (animatable as IDimensionalAnimatable).GetNumberOfTotalDimensions(); i++)
            {
                dimensionIndexesToCheck.Add(i);
            }
        }

        foreach (int subMapIndex in dimensionIndexesToCheck)
        {
            ControlMap_Movement currentSubMap = subMaps[subMapIndex];
            // Each sub map returns local indexes 0 or 1, which are mapped through its pair; for
            // example, local [0,1] from the sub map at position 2 become overall [4,5].
            List<int> subMapIndexes = currentSubMap.GetAllBindingIndexes(completeOnly);
            List<int> overallControlMapIndexes = GetOverallBindingIndexesForSubmap(currentSubMap);
            foreach (int subControlMapIndex in subMapIndexes)
            {
                allBindings.Add(overallControlMapIndexes[subControlMapIndex]);
            }
        }
        return allBindings;
    }

    public List<int> GetOverallBindingIndexesForSubmap(ILiveControlMap submap)
    {
        // The overall pair is taken from the sub map's position in subMaps: position k gives [2k,
        // 2k+1].
        int subMapIndex = subMaps.IndexOf(submap as ControlMap_Movement);
        List<int> bindingIndexes = new List<int>();
        bindingIndexes.Add(2 * subMapIndex);
        bindingIndexes.Add(2 * subMapIndex + 1);
        return bindingIndexes;
    }

    public void InitAsNew(IAnimatable animatable)
    {
        // One fresh sub map is created per total dimension, each initialized against the same
        // animatable, so list positions line up with dimension indexes.
        for (int i = 0; i < (animatable as IDimensionalAnimatable).GetNumberOfTotalDimensions(); i++)
        {
            ControlMap_Movement currentSubMap = new ControlMap_Movement();
            currentSubMap.InitAsNew(animatable);
            subMaps.Add(currentSubMap);
        }
        this.animatable = animatable;
    }

    public ControlMap_Movement AddDimension()
    {
        ControlMap_Movement newDimension = new ControlMap_Movement();
        newDimension.InitAsNew(animatable);
        subMaps.Add(newDimension);
        return newDimension;
    }

    /// <summary>
    /// Inserts at the given position and shifts later dimensions up; RemoveDimension returns the
    /// removed map so it can be put back here at its old index.
    /// </summary>
    public void RestoreDimension(ControlMap_Movement subMap, int index)
    {
        subMaps.Insert(index, subMap);
    }

    public ControlMap_Movement RemoveDimension(int index)
    {
        ControlMap_Movement removedSubMap = subMaps[index];
        subMaps.RemoveAt(index);
        return removedSubMap;
    }

    public void SwapDimension(int oldIndex, int newIndex)
    {
        // Removal happens before insertion, so newIndex is counted in the list without the moved
        // entry.
        ControlMap_Movement toMove = subMaps[oldIndex];
        subMaps.RemoveAt(oldIndex);
        subMaps.Insert(newIndex, toMove);
    }


    public void InitAsRestored()
    {
        // Sub maps are restored before UpdateAxisState, since the wrapper decision depends on
        // their DeviceConnected state.
        foreach (ControlMap_Movement currentSubMap in subMaps)
        {
            currentSubMap.InitAsRestored();
        }

        UpdateAxisState();
    }

    public void Dispose()
    {
        foreach (ControlMap_Movement currentSubMap in subMaps)
        {
            currentSubMap.Dispose();
        }

        if (controlAxis != null)
        {
            // The configuration is read before the axis is disposed so its settings are kept in
            // the serialized field.
            controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
            controlAxis.Dispose();
            controlAxis = null;
        }
    }

    protected void InstantiateLiveControlAxis()
    {
        controlAxis = new DimensionalMovementWrapperControlAxis();
        // The wrapper gets this map as owner and an empty input action list; the saved
        // configuration is passed in and then replaced by whatever configuration the axis ends up
        // using.
        controlAxis.Configure(this, new List<InputAction>(), controlAxisSerializedConfiguration);
        controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
    }

    public void SetLive()
    {
        foreach (ControlMap_Movement currentSubMap in subMaps)
        {
            currentSubMap.SetLive();
        }
        live = true;
    }
    public void SetNotLive()
    {
        foreach (ControlMap_Movement currentSubMap in subMaps)
        {
            currentSubMap.SetNotLive();
        }
        live = false;
    }

    public IAnimatableDriverTarget GetTarget()
    {
        // Unless every animatable dimension is connected, the driver's current target is returned,
        // so the animatable is held at the target it already has instead of reading input.
        if (DeviceConnected)
        {
            return controlAxis.GetTarget(animatable.GetAnimatableDriver());
        }
        else
        {
            return animatable.GetAnimatableDriver().GetCurrentTarget();
        }
    }

    public void HandleDeviceStateChanged()
    {
        UpdateAxisState();
    }

    private void UpdateAxisState()
    {
        // Sub maps update first so that DeviceConnected below sees their new state.
        foreach (ControlMap_Movement currentSubMap in subMaps)
        {
            currentSubMap.UpdateAxisState();
        }

        if (DeviceConnected)
        {
            if (controlAxis == null)
            {
                InstantiateLiveControlAxis();
                // On connect the event is sent after the axis is created; on disconnect it is sent
                // before the axis is torn down.
                EventsManager.Instance.SendEvent(new UIEvent_ControlMapDeviceConnectionStateChanged(this));
            }
        }
        else
        {
            if (controlAxis != null)
            {
                EventsManager.Instance.SendEvent(new UIEvent_ControlMapDeviceConnectionStateChanged(this));
                controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
                controlAxis.Dispose();
                controlAxis = null;
            }
        }
    }


    public bool BindingConnected(int bindingIndex)
    {
        Vector2Int subMapAndBindingIndex = BindingIndexToSubmapAndBindingIndex(bindingIndex);
        return subMaps[subMapAndBindingIndex.x].BindingConnected(subMapAndBindingIndex.y);
    }

    /// <summary>
    /// Splits an overall index into (sub map, local binding) by counting in pairs: 0 gives (0,0), 1
    /// gives (0,1), 3 gives (1,1) and 4 gives (2,0); the loop runs once per index step.
    /// </summary>
    private Vector2Int BindingIndexToSubmapAndBindingIndex(int bindingIndex)
    {
        int counter = 0;
        int currentSubMapIndex = 0;
        for (int i = 0; i < bindingIndex; i++)
        {
            counter++;

            if (counter > 1)
            {
                counter = 0;
                currentSubMapIndex++;
            }
        }
        return new Vector2Int(currentSubMapIndex, counter);
    }

    public void Rebind(Action onComplete, int bindingIndex = 0)
    {
        // Only one pending callback is kept; a second Rebind before completion replaces it.
        remapCachedOnComplete = onComplete;
        Vector2Int subMapAndBindingIndex = BindingIndexToSubmapAndBindingIndex(bindingIndex);
        subMaps[subMapAndBindingIndex.x].Rebind(OnSubmapRebindingComplete, subMapAndBindingIndex.y);
    }


    private void OnSubmapRebindingComplete()
    {
        // Axis state is refreshed before the caller is notified, because the new binding can
        // change whether every animatable dimension has a device.
        UpdateAxisState();
        remapCachedOnComplete();
        remapCachedOnComplete = null;
    }

    public void CancelRebind()
    {
        // Cancels the active rebind through LiveInputUtilities and drops the pending callback.
        LiveInputUtilities.CancelActiveRebind();
        remapCachedOnComplete = null;
    }

    public string GetBindingDisplayName(int bindingIndex)
    {
        Vector2Int subMapAndBindingIndex = BindingIndexToSubmapAndBindingIndex(bindingIndex);
        return subMaps[subMapAndBindingIndex.x].GetBindingDisplayName(subMapAndBindingIndex.y);
    }

    public void BeginSignalOnInput(Action onInput)
    {
        // Signalling starts only while the map is live and the wrapper axis exists; ending does
        // not check live, so it still stops signals after SetNotLive.
        if (live && liveControlAxis != null)
        {
            liveControlAxis.BeginCallbackOnInput(onInput);
        }
    }

    public void EndSignalOnInput()
    {
        if (liveControlAxis != null)
        {
            liveControlAxis.EndSignalOnInput();
        }
    }

    public string GetBindingDimensionName(int bindingIndex)
    {
        Vector2Int subMapAndBindingIndex = BindingIndexToSubmapAndBindingIndex(bindingIndex);

        // The dimension description comes first, and the sub map's binding name is appended after
        // a space only when it is non-empty; otherwise the description alone is returned.
        string firstPart = (animatable as IDimensionalAnimatable).GetDimensionDescription(subMapAndBindingIndex.x);
        string secondPart = subMaps[subMapAndBindingIndex.x].GetBindingDimensionName(subMapAndBindingIndex.y);
        if (secondPart != "")
        {
            secondPart = " " + secondPart;
        }
        return firstPart + secondPart;
    }
}
