/*
 * Holds the motor's speed and home settings and the joint links and hardware it drives. The track,
 * control map and cached driver are created here, and the settings are copied onto duplicates.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// A motor moving over its normalized range (0 to 1) and turning every joint linked to it.
    /// </summary>
    public class Motor : Part, IAnimatable
    {
        /// <summary>
        /// Full-range moves per second at top speed.
        /// </summary>
        public float maxSpeed = 2f;
        /// <summary>
        /// Full-range moves per second when jogging.
        /// </summary>
        public float jogSpeed = 0.5f;
        public float homeMovement = 0.5f;

        /// <summary>
        /// These two lists are left out of the JSON, so a deserialized motor starts with both lists
        /// empty.
        /// </summary>
        [JsonIgnore]
        public List<IHardwareEffector> hardwareEffectors = new List<IHardwareEffector>();
        [JsonIgnore]
        public List<MotorLink> jointLinks = new List<MotorLink>();

        /// <summary>
        /// The driver is created on the first call and then reused, so every caller gets the same
        /// MotorAnimatableDriver instance.
        /// </summary>
        private MotorAnimatableDriver animatableDriver;

        public IAnimatableDriver GetAnimatableDriver()
        {
            if (animatableDriver == null)
            {
                animatableDriver = new MotorAnimatableDriver(this);
            }
            return animatableDriver;
        }

        public BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
        {
            return new MovementAnimationTrack(this, parentClip);
        }

        public ILiveControlMap CreateNewControlMap()
        {
            ControlMap_Movement newControlMap = new ControlMap_Movement();
            newControlMap.InitAsNew(this);
            return newControlMap;
        }

        /// <summary>
        /// Returns a motor with default settings; the settings come over only through
        /// DeepCopyFieldsOntoPart.
        /// </summary>
        public override Part CreateDuplicate()
        {
            return new Motor();
        }

        public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
        {
            // Only the three settings are copied. The clone has no effectors or joint links, and
            // it creates its own driver when one is first asked for.
            base.DeepCopyFieldsOntoPart(clone, rename);
            (clone as Motor).maxSpeed = maxSpeed;
            (clone as Motor).jogSpeed = jogSpeed;
            (clone as Motor).homeMovement = homeMovement;
        }
    }
}
