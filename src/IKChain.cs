/*
 * Describes an inverse-kinematics chain as a part that references a root joint and a tip structure
 * elsewhere in the part hierarchy. The path methods walk parent links from the tip up to the root.
 * ValidateChain checks the references, the hierarchy, other chains, and the joints' motors and
 * ranges, caching the first failure it finds. Duplicates point at the same root and tip as the
 * source.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using Newtonsoft.Json;

using UnityEngine;

public class IKChain : Part
{
    public ArticulationJoint rootJoint;

    private JalveVio.Bottango.Articulation.Structure tipPoint;
    public JalveVio.Bottango.Articulation.Structure TipPoint {
        get { return tipPoint; }
        set
        {
            tipPoint = value;
            // Only when the tip and its view exist does the chain take the tip's world position as
            // its home position and reset its own view there; clearing the tip leaves the home
            // position unchanged.
            if (tipPoint != null && tipPoint.partView != null)
            {
                HomeLocalPosition = tipPoint.partView.transform.position;
                if(partView != null)
                {
                    partView.ResetViewTransformToHomeTransform();
                }
            }
        }
    }
    public bool matchTargetRotation;

    [JsonIgnore]
    public ErrorState cachedErrorState;

    [JsonIgnore]
    public bool animLocked;

    public override void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
    {
        partView = instantiatedView.AddComponent<IKChainView>();

        if (this.Name == string.Empty)
        {
            this.Name = "IK Chain";
        }

        base.AttachView(instantiatedView, arguments);
    }

    public override void InitAsNew(Vector3 startingHomeLocalPos, Quaternion startingHomeLocalRot)
    {
        base.InitAsNew(startingHomeLocalPos, startingHomeLocalRot);
        this.Color = new Color(1, 0.9490196f, 0.23921569f);
        this.Size = Vector3.one;
    }

    public override bool CanBeParent()
    {
        return false;
    }

    public List<ArticulationJoint> GetAllJointsFromRootToTip()
    {
        List<ArticulationJoint> returnArr = new List<ArticulationJoint>();
        if(rootJoint == null || TipPoint == null)
        {
            return returnArr;
        }
        // Walks upward from the tip's parent, collecting joints until reaching the part whose
        // parent is the root, then adds the root and reverses so the list runs root first.
        // Example: root > A (joint) > S (structure) > tip gives [root, A]; the tip itself is never
        // included.
        Part workingParent = TipPoint;
        while (workingParent != null && workingParent.GetParent() != rootJoint)
        {
            workingParent = workingParent.GetParent();
            if(workingParent is ArticulationJoint)
            {
                returnArr.Add(workingParent as ArticulationJoint);
            }
        }
        returnArr.Add(rootJoint);
        returnArr.Reverse();
        return returnArr;
    }

    public List<Structure> GetAllInternalStructuresFromRootToTip()
    {
        List<Structure> returnArr = new List<Structure>();
        if (rootJoint == null || TipPoint == null)
        {
            return returnArr;
        }
        // Collects structures strictly between the tip and the root, root side first. Example:
        // root > S1 > S2 > tip gives [S1, S2].
        Part workingParent = TipPoint;
        while (workingParent.GetParent() != null && workingParent.GetParent() != rootJoint)
        {
            workingParent = workingParent.GetParent();
            if (workingParent is Structure)
            {
                returnArr.Add(workingParent as Structure);
            }
        }
        returnArr.Reverse();
        return returnArr;
    }

    public ErrorState ValidateChain()
    {
        // Checks run in a fixed order, and the first failure is both cached and returned.
        if(tipPoint == null|| rootJoint == null)
        {
            cachedErrorState = ErrorState.missingRefs;
            return ErrorState.missingRefs;
        }

        List<Part> allChildParts = PartDepot.Instance.GetAllChildPartsRecursive(rootJoint);
        if (!allChildParts.Contains(TipPoint))
        {
            cachedErrorState = ErrorState.TipPointNotChidOfRoot;
            return ErrorState.TipPointNotChidOfRoot;
        }

        // The chain part itself must not sit under the root joint.
        if (allChildParts.Contains(this))
        {
            cachedErrorState = ErrorState.targetChildOfChain;
            return ErrorState.targetChildOfChain;
        }

        List<ArticulationJoint> targetJoints = GetAllJointsFromRootToTip();
        // A joint that also lies on another chain's path fails this chain.
        foreach (var ikChain in PartDepot.Instance.GetParts<IKChain>())
        {
            if(ikChain != this)
            {
                List<ArticulationJoint> allJointsOnChain = ikChain.GetAllJointsFromRootToTip();
                foreach (var joint in allJointsOnChain)
                {
                    if (targetJoints.Contains(joint))
                    {
                        cachedErrorState = ErrorState.overlapsWithAnotherChain;
                        return ErrorState.overlapsWithAnotherChain;
                    }
                }
            }
        }

        bool allJointsShareUniqueMotors = true;
        for (int i = 0; i < targetJoints.Count; i++)
        {
            ArticulationJoint targetJoint = targetJoints[i];
            for (int j = 0; j < targetJoints.Count; j++)
            {
                if (j != i)
                {
                    // Shared motors are only recorded here, so a joint whose offset span exceeds
                    // 360 is returned first, even when it comes later in the list.
                    if (targetJoints[j].motorLink != null && targetJoint.motorLink != null && targetJoints[j].motorLink.motor == targetJoint.motorLink.motor)
                    {
                        allJointsShareUniqueMotors = false;
                    }
                }
            }

            if (Mathf.Abs(targetJoints[i].offsetMax- targetJoints[i].offsetMin) > 360)
            {
                cachedErrorState = ErrorState.rangeTooWide;
                return ErrorState.rangeTooWide;
            }
        }

        if(!allJointsShareUniqueMotors)
        {
            cachedErrorState = ErrorState.jointsShareMotor;
            return ErrorState.jointsShareMotor;
        }

        cachedErrorState = ErrorState.None;
        return ErrorState.None;
    }

    public override Part CreateDuplicate()
    {
        return new IKChain();
    }

    public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
    {
        // The root and tip are copied as references; assigning the tipPoint field directly skips
        // the setter's home-position and view reset.
        base.DeepCopyFieldsOntoPart(clone, rename);
        (clone as IKChain).rootJoint = this.rootJoint;
        (clone as IKChain).tipPoint = this.tipPoint;
        (clone as IKChain).matchTargetRotation = this.matchTargetRotation;
    }

    public enum ErrorState
    {
        None, TipPointNotChidOfRoot, missingRefs, targetChildOfChain, jointsShareMotor, overlapsWithAnotherChain, rangeTooWide
    }

}
