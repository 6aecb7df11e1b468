/*
 * A movement control map with up to two bindings, whose live axis type is chosen from the value
 * type of the first bound input action. Signed analog, analog and digital inputs each get their
 * own movement axis, and the chosen axis then decides which control types the second binding may
 * take.
 */
using System.Collections.Generic;

public class ControlMap_Movement : AbstractControlMap
{
    public override int GetMaxNumberOfBindings() => 2;

    protected override List<LiveInputUtilities.ControlValueType> GetValidControlTypesForRebind(int bindingIndex)
    {
        List<LiveInputUtilities.ControlValueType> supportedTypes = new List<LiveInputUtilities.ControlValueType>();
        supportedTypes.Add(LiveInputUtilities.ControlValueType.SignedAnalog);
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Analog);
        supportedTypes.Add(LiveInputUtilities.ControlValueType.Digital);

        // Binding 0 can be any of the three types; later bindings take their allowed types from
        // the axis built for binding 0, for example only Digital for the digital button axis.
        if (bindingIndex > 0)
        {
            return controlAxis.GetValidControlTypesForRebind();
        }
        return supportedTypes;
    }

    protected override AbstractControlMap MakeNewInstance()
    {
        return new ControlMap_Movement();
    }

    protected override void InstantiateLiveControlAxis()
    {
        switch (LiveInputUtilities.GetControlValueTypeForInputAction(inputActions[0]))
        {
            case LiveInputUtilities.ControlValueType.SignedAnalog:
                controlAxis = new StickMovementControlAxis(); break;

            case LiveInputUtilities.ControlValueType.Analog:
                controlAxis = new AnalogButtonMovementControlAxis(); break;

            case LiveInputUtilities.ControlValueType.Digital:
                controlAxis = new DigitalButtonMovementControlAxis(); break;
            default: throw new System.NotImplementedException();
        }

        // Configure receives any stored settings, and the field is then overwritten with the
        // configuration the axis actually uses, so a freshly made default is saved too.
        if (controlAxis != null)
        {
            controlAxis.Configure(this, inputActions, controlAxisSerializedConfiguration);
            controlAxisSerializedConfiguration = controlAxis.GetSerializedConfiguration();
        }
    }
}
