/*
 * Maps input devices to an animatable through binding slots, where bindings, inputActions and
 * cachedConnectedStates are parallel lists indexed by slot. Only the binding paths, the live flag,
 * the animatable and the axis configuration are serialized, and InitAsNew or InitAsRestored
 * rebuilds the input actions. UpdateAxisState is the hub: after a restore, a rebind or a device
 * change, it creates a live control axis when the device is present and disposes it otherwise. On
 * disposal it saves the axis configuration so binding counts and names survive. GetTarget reads
 * from the axis when connected and otherwise falls back to the driver's current target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using JalveVio.Core.Events;
using JalveVio.Bottango.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public abstract class AbstractControlMap : ILiveControlMap
{
    //serialized
    [JsonProperty]
    protected bool live = true;
    /// <summary>
    /// Saved control paths, one per slot; an empty or null string marks an unbound slot.
    /// </summary>
    [JsonProperty]
    protected List<string> bindings = new List<string>();
    /// <summary>
    /// Axis configuration kept while no live axis exists; it is refreshed from the axis each time
    /// the axis is disposed.
    /// </summary>
    [JsonProperty]
    protected ILiveControlAxisSerializedConfiguration controlAxisSerializedConfiguration;


    //not serialized
    [JsonIgnore]
    public List<InputAction> inputActions = new List<InputAction>();
    [JsonIgnore]
    protected List<bool> cachedConnectedStates = new List<bool>();
    [JsonIgnore]
    protected ILiveControlAxis controlAxis;
    [JsonProperty]
    public IAnimatable animatable { get; protected set; }


    //not serialized
    [JsonIgnore]
    public virtual bool DeviceConnected 
    {
        get
        { 
             // Connected only when a live axis exists and every slot it expects resolves to a
             // control; with no axis or no slots the answer is false.
             if (controlAxis == null || GetAllBindingIndexes(false).Count == 0)
             {
                return false;
             }
             else
             {
                 foreach (var index in GetAllBindingIndexes(false))
                 {
                     if(!BindingConnected(index))
                     {
                        return false;
                     }
                 }
                 return true;
             }
        } 
    }

    [JsonIgnore]
    public bool Live { get { return live; } }
    [JsonIgnore]
    public ILiveControlAxis liveControlAxis { get { return controlAxis; } }


    public virtual ILiveControlMap Clone()
    {
        // The copy receives the serialized state first, and InitAsRestored then builds its own
        // input actions from the copied paths, so no InputAction is shared while the animatable
        // reference is.
        AbstractControlMap newControlMap = MakeNewInstance();

        DeepCopyOnto(newControlMap);

        newControlMap.InitAsRestored();
        return newControlMap;
    }

    protected abstract AbstractControlMap MakeNewInstance();

    protected virtual void DeepCopyOnto(AbstractControlMap target)
    {
        target.animatable = animatable;
        target.live = live;
        target.bindings = new List<string>();
        foreach (var binding in bindings)
        {
            target.bindings.Add(binding);
        }

        if (controlAxisSerializedConfiguration != null)
        {
            target.controlAxisSerializedConfiguration = controlAxisSerializedConfiguration.Clone();
        }
        else
        {
            target.controlAxisSerializedConfiguration = null;
        }
    }

    public virtual List<int> GetAllBindingIndexes(bool completeOnly)
    {
        // The slot count comes from the live axis when present, otherwise from the saved
        // configuration, otherwise it defaults to one. Example: no axis, a saved configuration
        // reporting 2, completeOnly true and slot 1 null give [0].
        int numberOfBindings = 0;
        if(controlAxis == null)
        {
            if(controlAxisSerializedConfiguration == null)
            {
                numberOfBindings = 1;
            }
            else
            {
                numberOfBindings = controlAxisSerializedConfiguration.GetNumberOfDisconnectedBindings();
            }
        }
        else
        {
            numberOfBindings = controlAxis.GetNumerOfExpectedBindings();
        }

        List<int> returnList = new List<int>();
        for (int i = 0; i < numberOfBindings; i++)
        {
            // With completeOnly, slots whose action is null or has no bindings are skipped.
            if (completeOnly)
            {
                if (inputActions[i] == null)
                {
                    continue;
                }
                else if(inputActions[i] != null)
                {
                    if(inputActions[i].bindings.Count == 0)
                    {
                        continue;
                    }
                }
            }
            returnList.Add(i);
        }

        return returnList;
    }

    public virtual void InitAsNew(IAnimatable animatable)
    {
        this.animatable = animatable;
        // Every slot gets a fresh unbound action, an empty path and a false connection state,
        // keeping the three parallel lists the same length.
        for (int i = 0; i < GetMaxNumberOfBindings(); i++)
        {
            inputActions.Add(new InputAction("Generic Action", InputActionType.Value, null, null, null, "Axis"));
            bindings.Add(string.Empty);
            cachedConnectedStates.Add(false);
        }
    }

    public virtual void InitAsRestored()
    {
        //if bindings are filled and device is not connected, then expect detatched
        for (int i = 0; i < GetMaxNumberOfBindings(); i++)
        {
            // Unbound slots get a null action, which BindingConnected treats as disconnected and
            // Dispose skips; bound slots rebuild an action from the saved path.
            if (bindings[i] == string.Empty || bindings[i] == null)
            {
                inputActions.Add(null);
                cachedConnectedStates.Add(false);
            }
            else
            {
                inputActions.Add(
                    new InputAction("Generic Action",
                    InputActionType.Value,
                    bindings[i] == string.Empty ? null : bindings[i],
                    null, null, "Axis"));
                cachedConnectedStates.Add(BindingConnected(i));
            }
        }
        // Runs after all slots exist, so the axis is created and the actions are enabled if the
        // restored device is present.
        UpdateAxisState();
    }

    public virtual void Dispose()
    {
        foreach(var action in inputActions)
        {
            if(action != null)
            {
                action.Disable();
                action.Dispose();
            }
        }

        if (controlAxis != null)
        {
            // Saving the configuration before disposing keeps the binding count and dimension
            // names available once the axis is gone.
            controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
            controlAxis.Dispose();
            controlAxis = null;
        }
    }

    public virtual void SetLive()
    {
        live = true;
    }

    public virtual void SetNotLive()
    {
        live = false;
    }

    public virtual bool BindingConnected(int bindingIndex)
    {
        // A slot is connected only when it has an action with at least one binding that resolves
        // to at least one control.
        if (inputActions[bindingIndex] == null || ( inputActions[bindingIndex] != null && inputActions[bindingIndex].bindings.Count == 0 || (inputActions[bindingIndex] != null && inputActions[bindingIndex].controls.Count == 0)))
        {
            return false;
        }
        return true;
    }

    public IAnimatableDriverTarget GetTarget()
    {
        // With a device present, the axis computes the target from the animatable's driver;
        // otherwise the driver's current target is returned.
        if (DeviceConnected)
        {
            return controlAxis.GetTarget(animatable.GetAnimatableDriver());
        }
        else
        {
            return animatable.GetAnimatableDriver().GetCurrentTarget();
        }
    }

    public void Rebind(Action onComplete, int bindingIndex = 0)
    { 
        // Runs when rebinding ends. It stores the first binding's effective path in the slot the
        // action occupies and refreshes that slot's state. It then disposes the axis so that
        // UpdateAxisState builds a new one around the new binding before onComplete is called.
        Action<InputAction> onRebindComplete = (action) =>
        {
            string newBinding = action.bindings[0].effectivePath;
            var index = inputActions.IndexOf(action);
            bindings[index] = newBinding;
            cachedConnectedStates[index] = BindingConnected(index);

            if (controlAxis != null)
            {
                controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
                controlAxis.Dispose();
                controlAxis = null;
            }

            UpdateAxisState();

            onComplete();
        };

        // A slot restored as unbound holds null, so an action is created before rebinding.
        if(inputActions[bindingIndex] == null)
        {
            inputActions[bindingIndex] = new InputAction("Generic Action", InputActionType.Value, null, null, null, "Axis");
        }

        // The rebinding operation is limited to the control types valid for this slot.
        LiveInputUtilities.RunRebindingOperation(inputActions[bindingIndex], GetValidControlTypesForRebind(bindingIndex), onRebindComplete);
    }

    public void CancelRebind()
    {
        LiveInputUtilities.CancelActiveRebind();
    }

    public string GetBindingDisplayName(int bindingIndex)
    {
        if (BindingConnected(bindingIndex))
        {
            string givenString = inputActions[bindingIndex].controls[0].path;
            // Builds a short device label. Characters other than letters, digits, spaces, hyphens
            // and slashes are removed, leading slashes are trimmed, then the directory part is
            // taken until none remains, leaving the first path segment. Example: /Keyboard/space
            // becomes Keyboard/space, then Keyboard.
            string noSpecialCharaters = new Regex("[^a-zA-Z0-9 \\-/]").Replace(givenString, "");
            while (noSpecialCharaters.Length > 0 && (noSpecialCharaters[0] == '/' || noSpecialCharaters[0] == '\\'))
            {
                noSpecialCharaters = noSpecialCharaters.Remove(0, 1);
            }
            while (true)
            {
                string directory = Path.GetDirectoryName(noSpecialCharaters);
                if (string.IsNullOrEmpty(directory))
                {
                    break;
                }
                noSpecialCharaters = directory;
            }

            // The result is the control's display name followed by that segment in brackets.
            return inputActions[bindingIndex].controls[0].displayName + " [" + noSpecialCharaters + "]";

        }
        // Disconnected slots fall back to the saved binding path, which is empty for an unbound slot.
        return InputControlPath.ToHumanReadableString(bindings[bindingIndex]);
    }

    public void HandleDeviceStateChanged()
    {
        UpdateAxisState();
    }

    public void UpdateAxisState()
    {
        bool shouldBeDevice = DeviceConnected;
        // The axis is also kept when the first slot alone is connected, even if other slots are
        // not.
        if (!shouldBeDevice && BindingConnected(0))
        {
            shouldBeDevice = true;
        }
        if (shouldBeDevice)
        {
            // A new axis is created only on the transition, and the connection-change event is
            // sent once for it.
            if (controlAxis == null)
            {
                InstantiateLiveControlAxis();
                EventsManager.Instance.SendEvent(new UIEvent_ControlMapDeviceConnectionStateChanged(this));
            }

            // Actions are enabled so they report input, and every slot's cached state is
            // refreshed.
            foreach(var action in inputActions)
            {
                if(action != null && !action.enabled )
                {
                    action.Enable();
                }
            }
            for (int i = 0; i < inputActions.Count; i++)
            {
                cachedConnectedStates[i] = BindingConnected(i);
            }
        }
        else
        {
            // Losing the device disposes the axis, saving its configuration first.
            if (controlAxis != null)
            {
                EventsManager.Instance.SendEvent(new UIEvent_ControlMapDeviceConnectionStateChanged(this));
                controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
                controlAxis.Dispose();
                controlAxis = null;
            }

            for (int i = 0; i < inputActions.Count; i++)
            {
                // Each slot whose connection state changed raises its own event and has its action
                // disabled.
                if (cachedConnectedStates[i] != BindingConnected(i))
                {
                    EventsManager.Instance.SendEvent(new UIEvent_ControlMapDeviceConnectionStateChanged(this));
                    cachedConnectedStates[i] = BindingConnected(i);
                    if (inputActions[i] != null && inputActions[i].enabled )
                    {
                        inputActions[i].Disable();
                    }
                }

            }
        }
    }

    protected abstract void InstantiateLiveControlAxis();

    public void BeginSignalOnInput(Action onInput)
    {
        // Signalling starts only for a live map with an axis; EndSignalOnInput ignores live, so it
        // still stops signalling on a map switched off with SetNotLive.
        if(live && liveControlAxis != null)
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
        // Dimension names come from the saved configuration, which is refreshed only when an axis
        // is disposed; with none saved the name is empty.
        if(controlAxisSerializedConfiguration != null)
        { 
            return controlAxisSerializedConfiguration.GetBindingDescription(bindingIndex);
        }
        return "";
    }

    public abstract int GetMaxNumberOfBindings();

    protected abstract List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind(int bindingIndex);
}
