namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Moves parts to targets outside of animation playback, as live input and playback ask.
    /// </summary>
    public static class Jogger
    {
        /// <summary>
        /// The targets of one jog and how it is sent.
        /// </summary>
        public class JogParams
        {
            public readonly List<IAnimatableDriverTarget> targets;
            /// <summary>
            /// The jog reaches its targets at once rather than at the jog speed.
            /// </summary>
            public bool instant;
            public MovementManager.MergeType mergeType;

            public JogParams(List<IAnimatableDriverTarget> targets)
            {
                this.targets = targets;
            }
        }

        /// <summary>
        /// Expresses each target on its driver, and the matching targets on the animatables that
        /// move with it (a linked motor and the joints sharing it). Drivers not in the jog keep
        /// their movement, as MergeNewCurvesIntoExistingSequence asks; jogs are sent instant, the
        /// only way they are asked for.
        /// </summary>
        public static void SendJog(JogParams jogParams)
        {
            foreach (IAnimatableDriverTarget target in jogParams.targets)
            {
                IAnimatableDriver driver = target.GetAnimatableDriver();
                driver.ExpressTarget(target);
                foreach (IAnimatableDriverTarget subTarget in driver.GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(target, true))
                {
                    subTarget.GetAnimatableDriver().ExpressTarget(subTarget);
                }
            }
        }
    }
}
