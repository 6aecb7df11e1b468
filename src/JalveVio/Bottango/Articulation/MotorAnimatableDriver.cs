/*
 * Drives a motor over a normalized range from 0 to 1 and remembers the last target expressed to
 * it. That target starts at the motor's home movement, so a current target exists before anything
 * is expressed. Move times divide the distance moved by the motor's maximum speed or jog speed.
 * For example, a move from 0.2 to 0.8 with a maximum speed of 2 takes 0.3 s.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Drives a motor with a normalized movement. A move takes the share of the full range moved
    /// over the motor's speed. The linked joints add their own curves and targets.
    /// </summary>
    public class MotorAnimatableDriver : LeafAnimatableDriver
    {
        private readonly Motor motor;
        private MovementDriverTarget lastExpressedTarget;

        public MotorAnimatableDriver(Motor motor)
        {
            this.motor = motor;
            lastExpressedTarget = new MovementDriverTarget(this, motor.homeMovement);
        }

        public override void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            // The incoming target is cast with as, so only a movement target is stored as itself.
            lastExpressedTarget = driverTarget as MovementDriverTarget;
        }

        public override IAnimatableDriverTarget GetCurrentTarget()
        {
            // A clone is returned rather than the stored target.
            return lastExpressedTarget.Clone();
        }

        public override IAnimatableDriverTarget GetMinimumTarget()
        {
            return new MovementDriverTarget(this, 0f);
        }

        public override IAnimatableDriverTarget GetMaximumTarget()
        {
            return new MovementDriverTarget(this, 1f);
        }

        public override float? GetMaximumSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
        {
            return Distance(startTarget, endTarget) / motor.maxSpeed;
        }

        public override float? GetJogSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
        {
            return Distance(startTarget, endTarget) / motor.jogSpeed;
        }

        private static float Distance(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
        {
            // Taking the absolute value makes both directions equal, so 0.8 to 0.2 counts the same
            // 0.6 as 0.2 to 0.8.
            return Mathf.Abs((endTarget as MovementDriverTarget).targetMovement - (startTarget as MovementDriverTarget).targetMovement);
        }

        public override List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors)
        {
            // A new list is returned, so adding to or removing from it leaves the motor's own list
            // unchanged.
            return new List<IHardwareEffector>(motor.hardwareEffectors);
        }

        public override IAnimatable GetAnimatable()
        {
            return motor;
        }
    }
}
