/*
 * Gives the defaults for drivers that move a single animatable. Speed queries return null, the
 * sub, sibling and sub-target lists are empty, and a reference curve is copied onto this driver
 * with its own effectors.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// A driver of an animatable that moves nothing else: no sub or sibling animatables. It has no
    /// speed limit and no hardware unless a subclass gives them.
    /// </summary>
    public abstract class LeafAnimatableDriver : IAnimatableDriver
    {
        public abstract void ExpressTarget(IAnimatableDriverTarget driverTarget);
        public abstract IAnimatableDriverTarget GetCurrentTarget();
        public abstract IAnimatableDriverTarget GetMinimumTarget();
        public abstract IAnimatableDriverTarget GetMaximumTarget();
        public abstract IAnimatable GetAnimatable();

        /// <summary>
        /// A null result means no limit. MovesFasterThanMaximumSpeed only flags a step when a value
        /// is returned, so this driver's tracks never report moving too fast.
        /// </summary>
        public virtual float? GetMaximumSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
        {
            return null;
        }

        public virtual float? GetJogSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
        {
            return null;
        }

        /// <summary>
        /// Only bezier-based curves apply: this driver's own curve, carrying its hardware
        /// effectors.
        /// </summary>
        public virtual List<IMovementCurve> GetAllMovementCurvesForReferenceMovementCurve(IMovementCurve movementCurve, bool includeSiblingsAndSubanimatables = true)
        {
            List<IMovementCurve> returnList = new List<IMovementCurve>();
            // Reference curves of any other type give an empty list.
            if (movementCurve is CurvedDriverMovementCurve curve)
            {
                // Builds a new curve with the reference curve's Bezier shape, owned by this driver
                // and carrying this driver's effectors rather than those of the reference curve's
                // driver.
                returnList.Add(new CurvedDriverMovementCurve(this, curve.bezierCurve, GetHardwareEffectors(true)));
            }
            return returnList;
        }

        public virtual List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors)
        {
            return new List<IHardwareEffector>();
        }

        public List<IAnimatable> GetAllSubAnimatables(bool includeSiblings = false)
        {
            return new List<IAnimatable>();
        }

        public List<IAnimatable> GetAllSiblingAnimatables()
        {
            return new List<IAnimatable>();
        }

        /// <summary>
        /// Because this list is empty, Jogger.SendJog expresses only the target itself for a leaf
        /// driver.
        /// </summary>
        public List<IAnimatableDriverTarget> GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(IAnimatableDriverTarget thisAnimatableDriverTarget, bool includeSiblings)
        {
            return new List<IAnimatableDriverTarget>();
        }
    }
}
