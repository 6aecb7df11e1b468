namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Ties a joint to the motor that turns it; the joint holds it as motorLink and the motor
    /// lists it in jointLinks.
    /// </summary>
    public class MotorLink
    {
        public readonly Motor motor;
        public readonly ArticulationJoint articulationJoint;

        public MotorLink(Motor motor, ArticulationJoint articulationJoint)
        {
            this.motor = motor;
            this.articulationJoint = articulationJoint;
        }
    }
}
