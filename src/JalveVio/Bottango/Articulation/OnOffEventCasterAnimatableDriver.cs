/*
 * Keeps the last on/off target expressed to a caster and passes its state to the caster's serial
 * effector when one is set. GetCurrentTarget reads that stored target and falls back to the
 * caster's home state only while none has been expressed.
 */
namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Holds an on/off caster's state, from its home state until a target is expressed, and sets
    /// its serial effector to each expressed state.
    /// </summary>
    public class OnOffEventCasterAnimatableDriver : EventCasterAnimatableDriver
    {
        private readonly OnOffEventCaster onOffEventCaster;
        private OnOffDriverTarget lastExpressedTarget;

        public OnOffEventCasterAnimatableDriver(OnOffEventCaster eventCaster) : base(eventCaster)
        {
            onOffEventCaster = eventCaster;
        }

        public override void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            // The target is stored even when no effector is set, so GetCurrentTarget still reports
            // it.
            lastExpressedTarget = driverTarget as OnOffDriverTarget;
            if (onOffEventCaster.serialEffector != null)
            {
                onOffEventCaster.serialEffector.SetOn(lastExpressedTarget.on);
            }
        }

        public override IAnimatableDriverTarget GetCurrentTarget()
        {
            // Until the first ExpressTarget, each call builds a fresh target from onAtHome.
            return lastExpressedTarget != null ? lastExpressedTarget : new OnOffDriverTarget(this, onOffEventCaster.onAtHome);
        }

        /// <summary>
        /// Off and on are the only two states, so they are the bounds.
        /// </summary>
        public override IAnimatableDriverTarget GetMinimumTarget()
        {
            return new OnOffDriverTarget(this, false);
        }

        public override IAnimatableDriverTarget GetMaximumTarget()
        {
            return new OnOffDriverTarget(this, true);
        }
    }
}
