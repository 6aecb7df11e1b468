/*
 * Exposes an articulation joint as an animatable driver whose targets are a movement fraction from
 * 0 to 1. It remembers the last expressed target and tells the joint's view when a new one
 * arrives. When the joint is linked to a motor, speed limits, hardware effectors and
 * sub-animatables come from the motor's driver. Curves and sub-targets are fanned out with the
 * same movement to the motor and to every other joint linked to that motor.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine;

public class ArticulationJointAnimatableDriver : IAnimatableDriver
{
    ArticulationJoint joint;
    
    MovementDriverTarget lastExpressedTarget;

    public ArticulationJointAnimatableDriver(ArticulationJoint articulationJoint)
    {
        joint = articulationJoint;
        // Starts at the home target so GetCurrentTarget has a value before anything is expressed.
        lastExpressedTarget = GetHomeTarget() as MovementDriverTarget;
    }

    public void ExpressTarget(IAnimatableDriverTarget driverTarget)
    {
        lastExpressedTarget = driverTarget as MovementDriverTarget;
        // The view is notified only when the joint has one.
        if (joint.partView != null)
        {
            ((ArticulationJointView)joint.partView).HandleJointExpressed();
        }
    }

    public float? GetMaximumSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
    {
        // Without a motor there is no hardware limit to report, so null is returned.
        if (joint.motorLink == null)
        {
            return null;
        }
        return joint.motorLink.motor.GetAnimatableDriver().GetMaximumSpeedOfMoveInSeconds(
            startTarget, endTarget);

    }

    public float? GetJogSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget)
    {
        if (joint.motorLink == null)
        {
            // Without a motor the speed is the movement distance over a fixed time of 4; from 0.2
            // to 0.8 that gives 0.6 / 4 = 0.15.
            const float JOINT_TIME = 4;
            return Mathf.Abs((endTarget as MovementDriverTarget).targetMovement - (startTarget as MovementDriverTarget).targetMovement) / JOINT_TIME; //DEG per second
        }

        return joint.motorLink.motor.GetAnimatableDriver().GetJogSpeedOfMoveInSeconds(
            startTarget, endTarget);
    }

    public List<IMovementCurve> GetAllMovementCurvesForReferenceMovementCurve(IMovementCurve movementCurve, bool includeSiblingsAndSubanimatables = true)
    {
        // Only curved-driver curves are mirrored; any other kind yields an empty list.
        if (!(movementCurve is CurvedDriverMovementCurve))
        {
            return new List<IMovementCurve>();
        }
        List<IMovementCurve> returnList = new List<IMovementCurve>();

        // The first entry is the same bezier curve bound to this driver, with no hardware
        // effectors.
        returnList.Add(
            new CurvedDriverMovementCurve(
                this,
                ((CurvedDriverMovementCurve)movementCurve).bezierCurve,
                new List<IHardwareEffector>()));

        if (includeSiblingsAndSubanimatables)
        {
            if(joint.motorLink != null)
            {
                // Every other joint on the same motor gets its own copy of the curve, and the
                // motor driver's curves are appended last.
                foreach (var siblingLink in joint.motorLink.motor.jointLinks)
                {
                    if (siblingLink.articulationJoint != joint)
                    {
                        returnList.Add(new CurvedDriverMovementCurve(
                            siblingLink.articulationJoint.GetAnimatableDriver(),
                            ((CurvedDriverMovementCurve)movementCurve).bezierCurve,
                            new List<IHardwareEffector>()));
                    }
                }
                returnList.AddRange(joint.motorLink.motor.GetAnimatableDriver().GetAllMovementCurvesForReferenceMovementCurve(movementCurve));
            }
        }

        return returnList;
    }

    public IAnimatableDriverTarget GetJogDriverTargetForMovement(float movement)
    {
        // Clamped to the 0 to 1 range, so 1.3 becomes 1 and -0.2 becomes 0.
        if (movement > 1f) movement = 1f;
        if (movement < 0f) movement = 0f;
        return new MovementDriverTarget(this, movement);
    }

    public IAnimatableDriverTarget GetHomeTarget()
    {
        return new MovementDriverTarget(this, joint.GetHomeMovement());
    }

    public IAnimatableDriverTarget GetMinimumTarget()
    {
        return new MovementDriverTarget(this, 0f);
    }

    public IAnimatableDriverTarget GetMaximumTarget()
    {
        return new MovementDriverTarget(this, 1f);
    }

    public IAnimatableDriverTarget GetCurrentTarget()
    {
        // A clone is returned rather than the stored target instance.
        return lastExpressedTarget.Clone();
    }

    public List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors)
    {
        List<IHardwareEffector> returnList = new List<IHardwareEffector>();
        // Only a linked motor contributes effectors; without one the list is empty.
        if (includeSubAnimatableHardwareEffectors && joint.motorLink != null)
        {
            returnList.AddRange(joint.motorLink.motor.GetAnimatableDriver().GetHardwareEffectors(true));
        }
        return returnList;
    }

    public IAnimatable GetAnimatable()
    {
        return joint;
    }

    public float GetOffsetForCurrentMovement()
    {
        // Maps the movement fraction onto the joint's offset range; with offsetMin -45, offsetMax
        // 45 and movement 0.25, the offset is -22.5.
        return Mathf.Lerp(joint.offsetMin, joint.offsetMax, (GetCurrentTarget() as MovementDriverTarget).targetMovement);
    }

    public List<IAnimatable> GetAllSubAnimatables(bool includeSiblings)
    {
        List<IAnimatable> returnList = new List<IAnimatable>();
        if (joint.motorLink != null)
        {
            returnList.Add(joint.motorLink.motor);
            // Siblings are added only when a motor link exists.
            if (includeSiblings)
            {
                returnList.AddRange(joint.GetSiblings());
            }
        }
        return returnList;
    }

    public List<IAnimatableDriverTarget> GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(IAnimatableDriverTarget thisAnimatableDriverTarget, bool includeSiblings)
    {
        List<IAnimatableDriverTarget> returnList = new List<IAnimatableDriverTarget>();
        if (joint.motorLink != null)
        {
            // The motor and each sibling joint receive the same movement fraction as this target.
            returnList.Add(new MovementDriverTarget(
                joint.motorLink.motor.GetAnimatableDriver(),
                (thisAnimatableDriverTarget as MovementDriverTarget).targetMovement));

            if (includeSiblings)
            {
                foreach (var siblingLink in joint.motorLink.motor.jointLinks)
                {
                    if (siblingLink.articulationJoint != joint)
                    {
                        returnList.Add(new MovementDriverTarget(
                            siblingLink.articulationJoint.GetAnimatableDriver(),
                            (thisAnimatableDriverTarget as MovementDriverTarget).targetMovement));
                    }
                }
            }
        }
        return returnList;
    }

    public List<IAnimatable> GetAllSiblingAnimatables()
    {
        List<IAnimatable> returnList = new List<IAnimatable>();
        foreach (var sibling in joint.GetSiblings())
        {
            returnList.Add(sibling);
        }
        return returnList;
    }
}
