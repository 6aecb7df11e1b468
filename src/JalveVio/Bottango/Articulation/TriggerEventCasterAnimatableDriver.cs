namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Fires a trigger caster's serial effector on each expressed target. A trigger holds no state,
    /// so it has no current, minimum or maximum target.
    /// </summary>
    public class TriggerEventCasterAnimatableDriver : EventCasterAnimatableDriver
    {
        public TriggerEventCasterAnimatableDriver(EventCaster eventCaster) : base(eventCaster)
        {
        }

        public override void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            if (eventCaster.serialEffector != null)
            {
                eventCaster.serialEffector.Fire();
            }
        }

        public override IAnimatableDriverTarget GetCurrentTarget()
        {
            return null;
        }

        public override IAnimatableDriverTarget GetMinimumTarget()
        {
            return null;
        }

        public override IAnimatableDriverTarget GetMaximumTarget()
        {
            return null;
        }
    }
}
