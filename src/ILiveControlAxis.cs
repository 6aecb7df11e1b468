using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// Turns the input of a control map's actions into driver targets.
/// </summary>
public interface ILiveControlAxis
{
    void Configure(ILiveControlMap controlMap, List<InputAction> inputActions, ILiveControlAxisSerializedConfiguration configuration);
    IAnimatableDriverTarget GetTarget(IAnimatableDriver driver);
    int GetNumerOfExpectedBindings();
    List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind();
    ILiveControlAxisSerializedConfiguration GetSerializedConfiguration();
    void BeginCallbackOnInput(Action onInput);
    void EndSignalOnInput();
    void Dispose();
}
