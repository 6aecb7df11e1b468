/*
 * Event caster for triggers: it creates trigger animation tracks and control maps, and registers a
 * serial effector whose configuration holds only its identifier.
 */
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using UnityEngine;

public class TriggerEventCaster : EventCaster
{

    public override BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
    {
        return new TriggerAnimationTrack(this, parentClip);
    }

    public override void CreateSerialEffector()
    {
        // A previous effector is destroyed before the new one is added and started.
        if (serialEffector != null)
        {
            DestroyCurrentSerialEffector();
        }
        serialEffector = serialController.AddEventCaster(GenerateSerialHardwareConfiguration() as TriggerEventCasterHardwareConfiguration);
        serialEffector.Start();
    }

    public override ISerialHardwareConfiguration GenerateSerialHardwareConfiguration(IAnimatableDriverTarget overrideStartingTarget = null)
    {
        // The override starting target is not used; only the identifier is passed.
        return new TriggerEventCasterHardwareConfiguration(userSetIdentifier);
    }

    public override void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
    {
        partView = instantiatedView.AddComponent<TriggerEventCasterView>();

        if (this.Name == string.Empty)
        {
            this.Name = "Trigger Event";
        }

        base.AttachView(instantiatedView, arguments);
    }

    public override Part CreateDuplicate()
    {
        return new TriggerEventCaster();
    }

    public override ILiveControlMap CreateNewControlMap()
    {
        ControlMap_Trigger newControlMap = new ControlMap_Trigger();
        // The map is initialized with this caster as its animatable before it is returned.
        newControlMap.InitAsNew(this);
        return newControlMap;
    }
}
