/*
 * An on/off control map with a single binding; its live axis is an analog or digital on/off axis,
 * picked from the value type of the bound input action. Signed analog controls are not offered for
 * rebinding, and any value type other than analog or digital makes axis creation throw
 * NotImplementedException.
 */
using System.Collections.Generic;

public class ControlMap_OnOff : AbstractControlMap
{
    public override int GetMaxNumberOfBindings() => 1;

    protected override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind(int bindingIndex)
    {
        List<LiveInputUtilities.ControlValueType> supportedTypes = new List<LiveInputUtilities.ControlValueType>();
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Analog);
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Digital);
        return supportedTypes;
    }


    protected override AbstractControlMap MakeNewInstance()
    {
        return new ControlMap_OnOff();
    }

    protected override void InstantiateLiveControlAxis()
    {
        switch (LiveInputUtilities.GetControlValueTypeForInputAction(inputActions[0]))
        {
            case LiveInputUtilities.ControlValueType.Analog:
                controlAxis = new AnalogButtonOnOffControlAxis(); break;
            case LiveInputUtilities.ControlValueType.Digital:
                controlAxis = new DigitalButtonOnOffControlAxis(); break;
            default: throw new System.NotImplementedException();
        }

        // The stored configuration is passed in and then replaced by the one the axis reports,
        // keeping the serialized settings in step with the live axis.
        if (controlAxis != null)
        {
            controlAxis.Configure(this, inputActions, controlAxisSerializedConfiguration);
            controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
        }
    }
}
