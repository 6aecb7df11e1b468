/*
 * Base for a control axis that a control map drives: Configure stores the map and input actions,
 * then hands the saved configuration to the subclass to create or restore. BeginCallbackOnInput
 * snapshots the current target and arms a callback, and EndSignalOnInput clears both. Subclasses
 * supply the target computation, the expected binding count and the allowed control types.
 */
using System.Collections.Generic;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using System;
using JalveVio.Bottango.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public abstract class AbstractControlAxis : ILiveControlAxis
{
    public List<InputAction> inputActions;
    public ILiveControlAxisSerializedConfiguration configuration;

    protected ILiveControlMap controlMap;
    protected Action onInputCallback;
    protected IAnimatableDriverTarget cachedPreInputTarget;

    public abstract void CreateOrRestoreConfiguration(ILiveControlAxisSerializedConfiguration configuration);
    public abstract IAnimatableDriverTarget GetTarget(IAnimatableDriver driver);

    public abstract int GetNumerOfExpectedBindings();

    public abstract List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind();

    public void Dispose()
    {
    }

    public ILiveControlAxisSerializedConfiguration GetSerializedConfiguration()
    {
        return configuration;
    }

    public virtual void Configure(ILiveControlMap controlMap, List<InputAction> inputActions, ILiveControlAxisSerializedConfiguration configuration)
    {
        this.controlMap = controlMap;
        this.inputActions = inputActions;
        CreateOrRestoreConfiguration(configuration);
    }

    public virtual void BeginCallbackOnInput(Action onInput)
    {
        // The callback is cleared before the snapshot and set only after it, so
        // cachedPreInputTarget is already in place whenever onInputCallback is non-null.
        onInputCallback = null;
        cachedPreInputTarget = GetTarget(null);
        onInputCallback = onInput;
    }

    public void EndSignalOnInput()
    {
        onInputCallback = null;
        cachedPreInputTarget = null;
    }
}
