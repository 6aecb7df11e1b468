/*
 * Gives a pose blend its lazily created driver, dimensional tracks and control maps. It has a
 * fixed layout of two dimensions, X at index 0 and Y at 1, and blendDimensions picks which of them
 * are animated. Duplication copies the Part fields plus blendDimensions; the clone builds its own
 * driver when first asked.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Blends poses over a proxy moved in X and Y; an X-only blend animates its X dimension alone.
    /// </summary>
    public class PoseBlend : Part, IAnimatable, IDimensionalAnimatable
    {
        public BlendProxyType blendDimensions;

        private PoseBlendAnimatableDriver animatableDriver;

        /// <summary>
        /// Created on first request and reused, so every caller shares one driver and its last
        /// expressed target.
        /// </summary>
        public IAnimatableDriver GetAnimatableDriver()
        {
            if (animatableDriver == null)
            {
                animatableDriver = new PoseBlendAnimatableDriver(this);
            }
            return animatableDriver;
        }

        public BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
        {
            return new DimensionalAnimationTrack(this, parentClip);
        }

        public ILiveControlMap CreateNewControlMap()
        {
            ControlMap_DimensionalMovement newControlMap = new ControlMap_DimensionalMovement();
            newControlMap.InitAsNew(this);
            return newControlMap;
        }

        public int GetNumberOfTotalDimensions()
        {
            // Two even for an X-only blend; only GetAnimatableDimensionIndexes narrows what is
            // animated.
            return 2;
        }

        public List<int> GetAnimatableDimensionIndexes()
        {
            // Any value other than X_only animates both indexes, giving [0, 1].
            return blendDimensions == BlendProxyType.X_only ? new List<int> { 0 } : new List<int> { 0, 1 };
        }

        public string GetDimensionDescription(int dimensionIndex)
        {
            // Any index other than 0 reads as Y.
            return dimensionIndex == 0 ? "X" : "Y";
        }

        public override Part CreateDuplicate()
        {
            return new PoseBlend();
        }

        public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
        {
            // The cast holds when the clone comes from this class's CreateDuplicate, as
            // PartDepot.DuplicatePart does.
            base.DeepCopyFieldsOntoPart(clone, rename);
            (clone as PoseBlend).blendDimensions = blendDimensions;
        }
    }
}
