namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Mixes targets of one driver by weight.
    /// </summary>
    public static class DriverTargetBlender
    {
        /// <summary>
        /// Movement targets give their weighted average; on/off and trigger targets cannot be mixed,
        /// so the heaviest one is taken.
        /// </summary>
        public static IAnimatableDriverTarget Blend(Dictionary<IAnimatableDriverTarget, float> targetsByWeight)
        {
            IAnimatableDriverTarget heaviest = null;
            float totalWeight = 0f;
            float weightedMovement = 0f;
            bool allMovements = true;
            foreach (KeyValuePair<IAnimatableDriverTarget, float> targetAndWeight in targetsByWeight)
            {
                if (heaviest == null || targetAndWeight.Value > targetsByWeight[heaviest])
                {
                    heaviest = targetAndWeight.Key;
                }
                totalWeight += targetAndWeight.Value;
                if (targetAndWeight.Key is MovementDriverTarget movementTarget)
                {
                    weightedMovement += movementTarget.targetMovement * targetAndWeight.Value;
                }
                else
                {
                    allMovements = false;
                }
            }
            if (!allMovements)
            {
                return heaviest;
            }
            return new MovementDriverTarget(heaviest.GetAnimatableDriver(), weightedMovement / totalWeight);
        }
    }
}
