/*
 * Records the last dimensional target expressed for a pose blend. Expressing only stores the
 * target; nothing is sent onward. Every target built here has one movement per total dimension, so
 * an X-only blend still gets two values.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Drives a pose blend's proxy with a DimensionalDriverTarget, starting with every dimension
    /// at 0.
    /// </summary>
    public class PoseBlendAnimatableDriver : LeafAnimatableDriver
    {
        private readonly PoseBlend poseBlend;
        private DimensionalDriverTarget lastExpressedTarget;

        public PoseBlendAnimatableDriver(PoseBlend poseBlend)
        {
            this.poseBlend = poseBlend;
            // Seeding the target gives GetCurrentTarget a value, all zeros, before anything is
            // expressed.
            lastExpressedTarget = TargetWithEveryDimensionAt(0f);
        }

        private DimensionalDriverTarget TargetWithEveryDimensionAt(float movement)
        {
            List<float> movements = new List<float>();
            // For a PoseBlend this runs twice, so the minimum is [0, 0] and the maximum [1, 1].
            for (int i = 0; i < poseBlend.GetNumberOfTotalDimensions(); i++)
            {
                movements.Add(movement);
            }
            return new DimensionalDriverTarget(this, movements);
        }

        public override void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            lastExpressedTarget = driverTarget as DimensionalDriverTarget;
        }

        public override IAnimatableDriverTarget GetCurrentTarget()
        {
            // The list is copied, so a caller changing the returned target leaves the stored one
            // untouched.
            return new DimensionalDriverTarget(this, new List<float>(lastExpressedTarget.dimensionMovements));
        }

        public override IAnimatableDriverTarget GetMinimumTarget()
        {
            return TargetWithEveryDimensionAt(0f);
        }

        public override IAnimatableDriverTarget GetMaximumTarget()
        {
            return TargetWithEveryDimensionAt(1f);
        }

        public override IAnimatable GetAnimatable()
        {
            return poseBlend;
        }
    }
}
