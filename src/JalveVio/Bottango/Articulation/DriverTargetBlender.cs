/*
 * Blends the targets of one driver in a single pass over the weights. Each target updates which
 * target is heaviest, and each movement or dimensional target adds its weighted movements to
 * running sums, which are divided by the total weight at the end.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Mixes targets of one driver by weight.
    /// </summary>
    public static class DriverTargetBlender
    {
        /// <summary>
        /// Movement targets give their weighted average, dimensional ones per dimension; on/off and
        /// trigger targets cannot be mixed, so the heaviest one is taken.
        /// </summary>
        public static IAnimatableDriverTarget Blend(Dictionary<IAnimatableDriverTarget, float> targetsByWeight)
        {
            IAnimatableDriverTarget heaviest = null;
            float totalWeight = 0f;
            List<float> blended = null;
            bool movements = true;
            foreach (KeyValuePair<IAnimatableDriverTarget, float> targetAndWeight in targetsByWeight)
            {
                // The comparison is strict, so on equal weights the target met first stays the
                // heaviest.
                if (heaviest == null || targetAndWeight.Value > targetsByWeight[heaviest])
                {
                    heaviest = targetAndWeight.Key;
                }
                List<float> targetMovements = null;
                if (targetAndWeight.Key is MovementDriverTarget movementTarget)
                {
                    targetMovements = new List<float>() { movementTarget.targetMovement };
                }
                else if (targetAndWeight.Key is DimensionalDriverTarget dimensionalTarget)
                {
                    targetMovements = dimensionalTarget.dimensionMovements;
                }
                // After one target that is neither a movement nor a dimensional target, this stays
                // false, and the remaining targets only update the heaviest.
                movements &= targetMovements != null;
                if (!movements)
                {
                    continue;
                }
                if (blended == null)
                {
                    // The first movement target met sets how many dimensions are summed.
                    blended = new List<float>(new float[targetMovements.Count]);
                }
                for (int i = 0; i < blended.Count; i++)
                {
                    blended[i] += targetMovements[i] * targetAndWeight.Value;
                }
                totalWeight += targetAndWeight.Value;
            }
            if (!movements)
            {
                return heaviest;
            }
            // Example: a movement of 0.2 with weight 1 and 0.8 with weight 3 gives (0.2 + 2.4) / 4
            // = 0.65.
            blended = blended.ConvertAll(movement => movement / totalWeight);
            // The kind of the result and its driver both come from the heaviest target.
            if (heaviest is DimensionalDriverTarget)
            {
                return new DimensionalDriverTarget(heaviest.GetAnimatableDriver(), blended);
            }
            return new MovementDriverTarget(heaviest.GetAnimatableDriver(), blended[0]);
        }
    }
}
