namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A rigid piece of the robot that moves with the joints above it.
    /// </summary>
    public class Structure : Part
    {
        public override Part CreateDuplicate()
        {
            return new Structure();
        }
    }
}
