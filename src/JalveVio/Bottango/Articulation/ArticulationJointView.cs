namespace JalveVio.Bottango.Articulation
{
    using UnityEngine;

    /// <summary>
    /// Shows a joint turned from its home rotation by its driver's current offset.
    /// </summary>
    public class ArticulationJointView : PartView
    {
        public void HandleJointExpressed()
        {
            ArticulationJointAnimatableDriver driver = (ArticulationJointAnimatableDriver)(part as ArticulationJoint).GetAnimatableDriver();
            transform.localRotation = part.HomeLocalRotation * Quaternion.AngleAxis(driver.GetOffsetForCurrentMovement(), Vector3.up);
        }
    }
}
