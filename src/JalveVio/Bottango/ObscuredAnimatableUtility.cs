namespace JalveVio.Bottango
{
    using System.Collections.Generic;

    /// <summary>
    /// Finds animatables whose live input would be overridden by another animatable's motion.
    /// </summary>
    public static class ObscuredAnimatableUtility
    {
        /// <summary>
        /// The animatable that drives this one as its sub animatable (a joint drives its motor), or
        /// null when none does.
        /// </summary>
        public static IAnimatable GetAnimatableThatObscuresAnimatable(IAnimatable animatable, List<IAnimatable> allAnimatables)
        {
            foreach (IAnimatable other in allAnimatables)
            {
                if (other != animatable && other.GetAnimatableDriver().GetAllSubAnimatables().Contains(animatable))
                {
                    return other;
                }
            }
            return null;
        }

        /// <summary>
        /// Of animatables that move together as siblings, the first in the list is preserved and
        /// the others are obscured by it.
        /// </summary>
        public static (List<IAnimatable>, List<IAnimatable>) GetPreservedAnimatablesAndSiblingObscured(List<IAnimatable> animatables)
        {
            List<IAnimatable> preserved = new List<IAnimatable>();
            List<IAnimatable> obscured = new List<IAnimatable>();
            foreach (IAnimatable animatable in animatables)
            {
                if (obscured.Contains(animatable))
                {
                    continue;
                }
                preserved.Add(animatable);
                foreach (IAnimatable sibling in animatable.GetAnimatableDriver().GetAllSiblingAnimatables())
                {
                    if (sibling != animatable && animatables.Contains(sibling) && !preserved.Contains(sibling) && !obscured.Contains(sibling))
                    {
                        obscured.Add(sibling);
                    }
                }
            }
            return (preserved, obscured);
        }
    }
}
