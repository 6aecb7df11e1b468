namespace JalveVio.Bottango.Articulation
{
    using System;
    using BotTangoSerial;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// A part that casts events to a driver board through a serial effector registered on its
    /// serial controller (the default controller unless one is set).
    /// </summary>
    public abstract class EventCaster : Part, IAnimatable
    {
        public string userSetIdentifier = Guid.NewGuid().ToString("N").Substring(0, 8);

        [JsonIgnore]
        public SerialEffector serialEffector;

        private SerialController chosenController;
        private IAnimatableDriver driver;

        /// <summary>
        /// Setting another controller moves the registered effector onto it.
        /// </summary>
        [JsonIgnore]
        public SerialController serialController
        {
            get
            {
                SerialCommsManager manager = SerialCommsManager.Instance;
                if (manager == null)
                {
                    return null;
                }
                // A deleted controller's casters fall back to the default one, where its effectors went.
                return chosenController != null && manager.controllerMetaData.ContainsKey(chosenController) ? chosenController : manager.GetDefaultController();
            }
            set
            {
                bool registered = serialEffector != null;
                if (registered)
                {
                    DestroyCurrentSerialEffector();
                }
                chosenController = value;
                if (registered)
                {
                    CreateSerialEffector();
                }
            }
        }

        [JsonIgnore]
        public IAnimatableDriver animatableDriver
        {
            get
            {
                if (driver == null)
                {
                    driver = this is OnOffEventCaster onOffEventCaster
                        ? new OnOffEventCasterAnimatableDriver(onOffEventCaster)
                        : new TriggerEventCasterAnimatableDriver(this);
                }
                return driver;
            }
        }

        public IAnimatableDriver GetAnimatableDriver()
        {
            return animatableDriver;
        }

        public abstract BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip);

        public abstract ILiveControlMap CreateNewControlMap();

        public abstract void CreateSerialEffector();

        public abstract ISerialHardwareConfiguration GenerateSerialHardwareConfiguration(IAnimatableDriverTarget overrideStartingTarget = null);

        public void DestroyCurrentSerialEffector()
        {
            serialEffector.Controller.RemoveEffector(serialEffector);
            serialEffector = null;
        }

        /// <summary>
        /// Once in the scene, the caster registers its effector on its controller.
        /// </summary>
        public override void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
        {
            base.AttachView(instantiatedView, arguments);
            if (serialController != null)
            {
                CreateSerialEffector();
            }
        }

        public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
        {
            base.DeepCopyFieldsOntoPart(clone, rename);
            (clone as EventCaster).chosenController = chosenController;
        }
    }
}
