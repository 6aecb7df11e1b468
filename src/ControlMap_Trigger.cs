/*
 * A trigger control map with one binding that accepts analog or digital controls only. When the
 * axis is built, the first input action's value type selects an analog or digital trigger axis,
 * and any other type throws NotImplementedException. The axis is then configured from the stored
 * settings, which are written back afterwards.
 */
using System.Collections.Generic;

public class ControlMap_Trigger : AbstractControlMap {
    public override int GetMaxNumberOfBindings() => 1;

    protected override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind(int bindingIndex) {
        List<LiveInputUtilities.ControlValueType> supportedTypes = new List<LiveInputUtilities.ControlValueType>();
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Analog);
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Digital);
        return supportedTypes;
    }

    protected override AbstractControlMap MakeNewInstance() {
        return new ControlMap_Trigger();
    }

    protected override void InstantiateLiveControlAxis() {
        switch (LiveInputUtilities.GetControlValueTypeForInputAction(inputActions[0])) {
            case LiveInputUtilities.ControlValueType.Analog:
                controlAxis = new AnalogButtonTriggerControlAxis(); break;
            case LiveInputUtilities.ControlValueType.Digital:
                controlAxis = new DigitalButtonTriggerControlAxis(); break;
            default: throw new System.NotImplementedException();
        }

        // Writing back the configuration of the axis means a default created on first use is saved
        // with the map.
        if (controlAxis != null) {
            controlAxis.Configure(this, inputActions, controlAxisSerializedConfiguration);
            controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
        }
    }
}
