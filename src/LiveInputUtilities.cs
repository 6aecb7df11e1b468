using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// Input helpers shared by the control maps and axes: what kind of value a bound control gives,
/// and rebinding an action to the next control the user actuates.
/// </summary>
public static class LiveInputUtilities
{
    public enum ControlValueType
    {
        SignedAnalog,
        Analog,
        Digital
    }

    private static InputActionRebindingExtensions.RebindingOperation activeRebind;

    /// <summary>
    /// The kind of the action's first resolved control: a button or key is digital, an axis that
    /// goes below zero (a stick) is signed analog, any other axis (a trigger) is analog.
    /// </summary>
    public static ControlValueType GetControlValueTypeForInputAction(InputAction action)
    {
        return GetControlValueType(action.controls[0]);
    }

    private static ControlValueType GetControlValueType(InputControl control)
    {
        if (control is ButtonControl)
        {
            return ControlValueType.Digital;
        }
        if (control is AxisControl && (control as AxisControl).minValue < 0f)
        {
            return ControlValueType.SignedAnalog;
        }
        return ControlValueType.Analog;
    }

    /// <summary>
    /// Waits for the next actuated control whose kind is in validTypes, binds the action to it and
    /// calls onComplete with the action. A rebind still waiting is cancelled first.
    /// </summary>
    public static void RunRebindingOperation(InputAction action, List<ControlValueType> validTypes, Action<InputAction> onComplete)
    {
        CancelActiveRebind();
        // An action cannot be rebound while enabled; a cancelled rebind enables it again.
        bool wasEnabled = action.enabled;
        action.Disable();
        activeRebind = action.PerformInteractiveRebinding()
            .OnPotentialMatch(operation =>
            {
                if (validTypes.Contains(GetControlValueType(operation.selectedControl)))
                {
                    operation.Complete();
                }
            })
            .OnComplete(operation =>
            {
                activeRebind = null;
                operation.Dispose();
                onComplete(action);
            })
            .OnCancel(operation =>
            {
                activeRebind = null;
                operation.Dispose();
                if (wasEnabled)
                {
                    action.Enable();
                }
            })
            .Start();
    }

    public static void CancelActiveRebind()
    {
        if (activeRebind != null)
        {
            activeRebind.Cancel();
        }
    }
}
