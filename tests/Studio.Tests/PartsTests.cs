/*
 * Checks parts as a PartDepot builds them: IK chains stepped through their validation results,
 * articulation joints driven with and without a linked motor, and on/off and trigger event casters
 * set up for serial output. The constructor makes an EventsManager and a StudioUndo, then the
 * depot and a SerialCommsManager component whose default controller the casters are expected to
 * use. Tests create parts through Create or CreatePart, change fields, and read back names, views,
 * driver targets, speeds and validation results. Dispose destroys the serial manager's GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using JalveVio.Core.Events;
using UnityEngine;
using Xunit;

/// <summary>
/// Parts made by the depot as the studio makes them: IK chains, joints with their motors and event
/// casters.
/// </summary>
public class PartsTests : IDisposable
{
    private readonly PartDepot depot;
    private readonly SerialCommsManager serial;

    /// <summary>
    /// Has no members; it is only an identity object, added to a motor so that the joint driver's
    /// effector list can be checked by reference.
    /// </summary>
    private class Effector : IHardwareEffector
    {
    }

    public PartsTests()
    {
        // Both references are discarded, so these matter only through what their constructors set
        // up before the depot is made.
        new EventsManager();
        new StudioUndo();
        depot = new PartDepot();
        serial = new GameObject("Serial").AddComponent<SerialCommsManager>();
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(serial.gameObject);
    }

    /// <summary>
    /// Places each part one unit up from its parent with no rotation; a null parent gives a
    /// top-level part.
    /// </summary>
    private T Create<T>(Part parent) where T : Part, new()
    {
        return depot.CreatePart<T>(parent, new Vector3(0f, 1f, 0f), Quaternion.identity);
    }

    private static float Movement(IAnimatableDriverTarget target)
    {
        // The as cast gives null for any other target type, which makes this throw instead of
        // returning a value.
        return (target as MovementDriverTarget).targetMovement;
    }

    [Fact]
    public void ChainReachesEveryErrorStateAndListsItsJointsAndStructuresFromRootToTip()
    {
        ArticulationJoint root = depot.CreatePart<ArticulationJoint>(null, new Vector3(0f, 1f, 0f), Quaternion.AngleAxis(90f, Vector3.up));
        Structure arm = Create<Structure>(root);
        ArticulationJoint elbow = Create<ArticulationJoint>(arm);
        Structure forearm = Create<Structure>(elbow);
        // Worked number for the home position: root sits at y 1, and arm, elbow and forearm each
        // add one unit up, so forearm is at y 4. Tip's local (0, 1, 4) adds one more on y, and
        // root's 90-degree turn about up carries its 4 on z over to 4 on x, giving (4, 5, 0).
        Structure tip = depot.CreatePart<Structure>(forearm, new Vector3(0f, 1f, 4f), Quaternion.identity);
        IKChain chain = Create<IKChain>(null);

        Assert.Equal(IKChain.ErrorState.missingRefs, chain.ValidateChain());
        chain.rootJoint = root;
        chain.TipPoint = Create<Structure>(null);
        Assert.Equal(IKChain.ErrorState.TipPointNotChidOfRoot, chain.ValidateChain());

        chain.TipPoint = tip;
        // Both lists run root first; the tip itself is not in the structure list, only arm and
        // forearm between the joints.
        Assert.Equal(new[] { root, elbow }, chain.GetAllJointsFromRootToTip());
        Assert.Equal(new[] { arm, forearm }, chain.GetAllInternalStructuresFromRootToTip());
        Assert.Equal("(4.00, 5.00, 0.00)", chain.HomeLocalPosition.ToString());
        Assert.Equal(chain.HomeLocalPosition, chain.partView.transform.position);
        Assert.Equal("IK Chain", chain.Name);
        // A structure made under a chain that sits under elbow reports elbow, not the chain, as
        // its parent.
        Assert.Same(elbow, Create<Structure>(Create<IKChain>(elbow)).GetParent());

        IKChain inner = Create<IKChain>(elbow);
        inner.rootJoint = elbow;
        inner.TipPoint = tip;
        // The inner chain, rooted at elbow with the same tip, lies inside the outer chain's span
        // and gets targetChildOfChain, while the outer chain now reports an overlap.
        Assert.Equal(IKChain.ErrorState.targetChildOfChain, inner.ValidateChain());
        Assert.Equal(IKChain.ErrorState.overlapsWithAnotherChain, chain.ValidateChain());
        // Clearing the inner chain's root is what lets the outer chain pass the overlap check in
        // the steps below.
        inner.rootJoint = null;

        Motor motor = Create<Motor>(null);
        root.LinkMotor(motor);
        elbow.LinkMotor(motor);
        // Both joints share a motor at this point, yet a 400-degree span reports rangeTooWide
        // first, so the range is checked before motor sharing.
        elbow.offsetMin = -200f;
        elbow.offsetMax = 200f;
        Assert.Equal(IKChain.ErrorState.rangeTooWide, chain.ValidateChain());
        // A 360-degree span, from -200 to 160, passes the range check, which leaves the shared
        // motor as the error.
        elbow.offsetMax = 160f;
        Assert.Equal(IKChain.ErrorState.jointsShareMotor, chain.ValidateChain());
        elbow.LinkMotor(Create<Motor>(null));
        Assert.Equal(IKChain.ErrorState.None, chain.ValidateChain());
        Assert.Equal(IKChain.ErrorState.None, chain.cachedErrorState);
    }

    [Fact]
    public void DuplicatesKeepEachKindsFieldsBesideTheOriginal()
    {
        Motor motor = Create<Motor>(null);
        ArticulationJoint joint = Create<ArticulationJoint>(motor);
        joint.offsetMin = -45f;
        joint.homeOffset = 0f;
        joint.LinkMotor(motor);
        IKChain chain = Create<IKChain>(null);
        chain.rootJoint = joint;
        chain.TipPoint = Create<Structure>(joint);
        chain.matchTargetRotation = true;

        // Duplicating appends " Copy" to the name, keeps the parent and the joint's offsets, and
        // builds a view of the same kind.
        ArticulationJoint jointCopy = (ArticulationJoint)depot.DuplicatePart(joint);
        Assert.Equal("Joint Copy", jointCopy.Name);
        Assert.Same(motor, jointCopy.GetParent());
        // Worked number: 1/3 is home's place in the range, (0 - (-45)) / (90 - (-45)) = 45 / 135,
        // which fits an offsetMax left unchanged at 90.
        Assert.Equal(1f / 3f, jointCopy.GetHomeMovement(), 4);
        // The copy is the motor's only other child, and a part is not listed among its own
        // siblings.
        Assert.Equal(new[] { jointCopy }, joint.GetSiblings());
        Assert.IsType<ArticulationJointView>(jointCopy.partView);

        // The chain copy keeps references to the same root joint and tip rather than copying them,
        // so it overlaps with the original chain.
        IKChain chainCopy = (IKChain)depot.DuplicatePart(chain);
        Assert.Equal("IK Chain Copy", chainCopy.Name);
        Assert.Same(joint, chainCopy.rootJoint);
        Assert.Same(chain.TipPoint, chainCopy.TipPoint);
        Assert.True(chainCopy.matchTargetRotation);
        Assert.Equal(IKChain.ErrorState.overlapsWithAnotherChain, chainCopy.ValidateChain());
    }

    [Fact]
    public void JointWithoutMotorExpressesClampsAndJogsAtTheFixedRate()
    {
        ArticulationJoint joint = Create<ArticulationJoint>(null);
        ArticulationJointAnimatableDriver driver = (ArticulationJointAnimatableDriver)joint.GetAnimatableDriver();
        Assert.Equal(0.5f, Movement(driver.GetCurrentTarget()));
        joint.homeOffset = -45f;
        Assert.Equal(0.25f, Movement(driver.GetHomeTarget()));
        Assert.Equal(0f, Movement(driver.GetMinimumTarget()));
        Assert.Equal(1f, Movement(driver.GetMaximumTarget()));
        // Jog targets are clamped to 0..1: 1.3 gives 1 and -0.2 gives 0.
        Assert.Equal(1f, Movement(driver.GetJogDriverTargetForMovement(1.3f)));
        Assert.Equal(0f, Movement(driver.GetJogDriverTargetForMovement(-0.2f)));

        driver.ExpressTarget(new MovementDriverTarget(driver, 0.25f));
        Assert.Equal(-45f, driver.GetOffsetForCurrentMovement());
        Assert.Equal(Quaternion.AngleAxis(-45f, Vector3.up), joint.partView.transform.localRotation);

        Assert.Null(driver.GetMaximumSpeedOfMoveInSeconds(driver.GetMinimumTarget(), driver.GetMaximumTarget()));
        // Worked number: jogging from 0.2 to 0.6 covers 0.4 of movement in 0.1 seconds, a fixed
        // rate of 4 per second when no motor is linked.
        Assert.Equal(0.1f, driver.GetJogSpeedOfMoveInSeconds(new MovementDriverTarget(driver, 0.2f), new MovementDriverTarget(driver, 0.6f)).Value, 4);
        Assert.Empty(driver.GetAllSubAnimatables(true));
        Assert.Empty(driver.GetHardwareEffectors(true));
        Assert.Empty(driver.GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(driver.GetCurrentTarget(), true));
    }

    [Fact]
    public void JointWithMotorTakesItsSpeedsAndCarriesTheMotorAndSiblingJoints()
    {
        // Both speeds act as movement per second: a full 0..1 move at maxSpeed 2 takes 0.5
        // seconds, and a 0.2 jog at jogSpeed 0.5 takes 0.4 seconds.
        Motor motor = Create<Motor>(null);
        motor.maxSpeed = 2f;
        motor.jogSpeed = 0.5f;
        Effector effector = new Effector();
        motor.hardwareEffectors.Add(effector);
        ArticulationJoint joint = Create<ArticulationJoint>(motor);
        ArticulationJoint sibling = Create<ArticulationJoint>(motor);
        joint.LinkMotor(motor);
        sibling.LinkMotor(motor);
        IAnimatableDriver driver = joint.GetAnimatableDriver();

        Assert.Equal(0.5f, driver.GetMaximumSpeedOfMoveInSeconds(driver.GetMinimumTarget(), driver.GetMaximumTarget()));
        Assert.Equal(0.4f, driver.GetJogSpeedOfMoveInSeconds(new MovementDriverTarget(driver, 0.2f), new MovementDriverTarget(driver, 0.4f)).Value, 4);
        // Without the flag only the linked motor is returned; passing true adds the other joints
        // on the same motor.
        Assert.Equal(new IAnimatable[] { motor }, driver.GetAllSubAnimatables());
        Assert.Equal(new IAnimatable[] { motor, sibling }, driver.GetAllSubAnimatables(true));
        Assert.Equal(new IAnimatable[] { sibling }, driver.GetAllSiblingAnimatables());
        Assert.Equal(new IHardwareEffector[] { effector }, driver.GetHardwareEffectors(true));
        Assert.Empty(driver.GetHardwareEffectors(false));

        List<IAnimatableDriverTarget> subTargets = driver.GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(new MovementDriverTarget(driver, 0.3f), true);
        Assert.Equal(new[] { motor.GetAnimatableDriver(), sibling.GetAnimatableDriver() }, subTargets.Select(target => target.GetAnimatableDriver()));
        Assert.All(subTargets, target => Assert.Equal(0.3f, Movement(target)));

        BezierCurve bezier = new BezierCurve(Vector2.zero, new Vector2(0.3f, 0f), new Vector2(0.7f, 1f), new Vector2(1f, 1f));
        // One reference curve becomes a curve for the joint, then the sibling, then the motor, all
        // sharing the same bezier instance; the motor's curve carries the motor's effector even
        // though the reference was given an empty list.
        List<IMovementCurve> curves = driver.GetAllMovementCurvesForReferenceMovementCurve(new CurvedDriverMovementCurve(driver, bezier, new List<IHardwareEffector>()));
        Assert.Equal(new[] { driver, sibling.GetAnimatableDriver(), motor.GetAnimatableDriver() }, curves.Select(curve => curve.GetAnimatableDriver()));
        Assert.All(curves, curve => Assert.Same(bezier, (curve as CurvedDriverMovementCurve).bezierCurve));
        Assert.Equal(new IHardwareEffector[] { effector }, (curves[2] as CurvedDriverMovementCurve).hardwareEffectors);
        Assert.Single(driver.GetAllMovementCurvesForReferenceMovementCurve(curves[0], false));
    }

    [Fact]
    public void OnOffCasterRegistersItsStartingStateFromItsDriverOrTheOverride()
    {
        OnOffEventCaster caster = Create<OnOffEventCaster>(null);
        IAnimatableDriver driver = caster.GetAnimatableDriver();
        Assert.Equal("On Off Event", caster.Name);
        Assert.IsType<OnOffEventCasterView>(caster.partView);
        Assert.Same(serial.GetDefaultController(), caster.serialEffector.Controller);
        Assert.Equal(new IHardwareEffector[] { caster.serialEffector }, driver.GetHardwareEffectors(true));
        Assert.IsType<OnOffAnimationTrack>(caster.CreateNewTrack(new BotAnimationClip("Clip", 30, 60)));
        Assert.Same(caster, caster.CreateNewControlMap().animatable);

        // The configuration reads the caster's current state each time its register command is
        // built, so the same object reports 0 before and 1 after the driver expresses on.
        OnOffEventCasterHardwareConfiguration configuration = (OnOffEventCasterHardwareConfiguration)caster.GenerateSerialHardwareConfiguration();
        Assert.Equal("register onoff 0 " + caster.userSetIdentifier, configuration.GetRegisterCommand());
        driver.ExpressTarget(new OnOffDriverTarget(driver, true));
        Assert.Equal("register onoff 1 " + caster.userSetIdentifier, configuration.GetRegisterCommand());
        // Passing a target to GenerateSerialHardwareConfiguration makes the command use that
        // target's state instead of the current one.
        Assert.Equal("register onoff 0 " + caster.userSetIdentifier,
            ((OnOffEventCasterHardwareConfiguration)caster.GenerateSerialHardwareConfiguration(new OnOffDriverTarget(driver, false))).GetRegisterCommand());

        caster.onAtHome = true;
        OnOffEventCaster copy = (OnOffEventCaster)depot.DuplicatePart(caster);
        Assert.True(copy.onAtHome);
        Assert.True(((OnOffDriverTarget)copy.GetAnimatableDriver().GetCurrentTarget()).on);
        Assert.NotSame(caster.serialEffector, copy.serialEffector);

        SerialController other = serial.CreateController("Other");
        copy.serialController = other;
        Assert.Same(other, copy.serialEffector.Controller);
    }

    [Fact]
    public void TriggerCasterRegistersWithoutStartingStateAndHoldsNoTarget()
    {
        // A trigger caster has the same serial setup as the on/off one, but its register command
        // has no state field and its driver holds no current target.
        TriggerEventCaster caster = Create<TriggerEventCaster>(null);
        Assert.Equal("Trigger Event", caster.Name);
        Assert.IsType<TriggerEventCasterView>(caster.partView);
        Assert.Same(serial.GetDefaultController(), caster.serialEffector.Controller);
        Assert.IsType<TriggerAnimationTrack>(caster.CreateNewTrack(new BotAnimationClip("Clip", 30, 60)));
        Assert.Same(caster, caster.CreateNewControlMap().animatable);
        Assert.Equal("register trigger " + caster.userSetIdentifier,
            ((TriggerEventCasterHardwareConfiguration)caster.GenerateSerialHardwareConfiguration(new TriggerDriverTarget(null))).GetRegisterCommand());
        Assert.Null(caster.GetAnimatableDriver().GetCurrentTarget());
        Assert.IsType<TriggerEventCaster>(depot.DuplicatePart(caster));
    }
}
