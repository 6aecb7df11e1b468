/*
 * Gives event casters a leaf driver whose only hardware is the caster's serial effector, read from
 * the caster each time it is asked for.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Drives an event caster: events switch at once, and the hardware is the caster's serial
    /// effector.
    /// </summary>
    public abstract class EventCasterAnimatableDriver : LeafAnimatableDriver
    {
        protected readonly EventCaster eventCaster;

        protected EventCasterAnimatableDriver(EventCaster eventCaster)
        {
            this.eventCaster = eventCaster;
        }

        public override List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors)
        {
            List<IHardwareEffector> returnList = new List<IHardwareEffector>();
            // The effector is null until AttachView finds a controller, and again after
            // DestroyCurrentSerialEffector, so the list may be empty. The includeSub flag is
            // ignored because a caster has nothing below it.
            if (eventCaster.serialEffector != null)
            {
                returnList.Add(eventCaster.serialEffector);
            }
            return returnList;
        }

        public override IAnimatable GetAnimatable()
        {
            return eventCaster;
        }
    }
}
