/*
 * Event caster with an on or off state. It creates on/off animation tracks and control maps for
 * itself, and builds its serial hardware configuration from its identifier and a starting state.
 */
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using UnityEngine;

public class OnOffEventCaster : EventCaster
{
    public bool onAtHome = false;

    public override BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
    {
        return new OnOffAnimationTrack(this, parentClip);
    }

    public override void CreateSerialEffector()
    {
        // Any existing effector is destroyed before a new one is registered with the serial
        // controller and started.
        if (serialEffector != null)
        {
            DestroyCurrentSerialEffector();
        }
        serialEffector = serialController.AddEventCaster(GenerateSerialHardwareConfiguration() as OnOffEventCasterHardwareConfiguration);
        serialEffector.Start();
    }

    public override ISerialHardwareConfiguration GenerateSerialHardwareConfiguration(IAnimatableDriverTarget overrideStartingTarget = null)
    {
        return new OnOffEventCasterHardwareConfiguration(
            userSetIdentifier, () => {
                // The starting state is read when the delegate runs, not when the configuration is
                // built. It is the override's state if one was given, otherwise the driver's
                // current state.
                return overrideStartingTarget == null ? ((OnOffDriverTarget)animatableDriver.GetCurrentTarget()).on : ((OnOffDriverTarget)overrideStartingTarget).on;
            });
    }

    public override void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
    {
        partView = instantiatedView.AddComponent<OnOffEventCasterView>();

        if (this.Name == string.Empty)
        {
            this.Name = "On Off Event";
        }

        base.AttachView(instantiatedView, arguments);
    }

    public override void InitAsNew(Vector3 startingHomeLocalPos, Quaternion startingHomeLocalRot)
    {
        base.InitAsNew(startingHomeLocalPos, startingHomeLocalRot);
        // New casters start in the off state at home.
        onAtHome = false;
    }

    public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
    {
        base.DeepCopyFieldsOntoPart(clone, rename);
        (clone as OnOffEventCaster).onAtHome = this.onAtHome;
    }

    public override Part CreateDuplicate()
    {
        return new OnOffEventCaster();
    }

    public override ILiveControlMap CreateNewControlMap()
    {
        ControlMap_OnOff newControlMap = new ControlMap_OnOff();
        newControlMap.InitAsNew(this);
        return newControlMap;
    }

    
}
