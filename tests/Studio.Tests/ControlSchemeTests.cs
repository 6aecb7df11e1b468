/*
 * Exercises ControlScheme and ControlSchemeManager: one map per animatable, live filtering,
 * sanitizing against the project, finding obscured maps, cloning with separate input, and fitting
 * blend times into the record area. Each test gets new EventsManager, LogManager, PartDepot and
 * ControlSchemeManager objects, one scheme named "Live" and an added Gamepad. Dispose undoes that
 * setup. Helpers create depot parts, register their maps in the scheme and bind a map by pressing
 * and releasing a pad control.
 */
using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

public class ControlSchemeTests : IDisposable
{
    private readonly PartDepot depot;
    private readonly ControlSchemeManager schemes;
    private readonly ControlScheme scheme = new ControlScheme("Live");
    private readonly Gamepad pad;

    public ControlSchemeTests()
    {
        // The results are discarded: these are built for their effect on the static instances that
        // the code under test reaches.
        new EventsManager();
        new LogManager();
        depot = new PartDepot();
        schemes = new ControlSchemeManager();
        schemes.controlSchemes.Add(scheme);
        pad = InputSystem.AddDevice<Gamepad>();
    }

    public void Dispose()
    {
        // Cancels any rebind a test left open before the pad it listens to is removed.
        LiveInputUtilities.CancelActiveRebind();
        InputSystem.RemoveDevice(pad);
        schemes.Dispose();
    }

    private ArticulationJoint Joint()
    {
        // Made through the depot, so the joint belongs to the project; the sanitize test contrasts
        // this with a joint made by new.
        return depot.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
    }

    private ControlMap_Movement Map(IAnimatable animatable)
    {
        ControlMap_Movement map = (ControlMap_Movement)animatable.CreateNewControlMap();
        scheme.RegisterControlMap(map);
        return map;
    }

    private void Bind(AbstractControlMap map, string control)
    {
        // Starts a rebind with an empty completion callback; a full press and release of the
        // control then completes it and binds that control.
        map.Rebind(() => { });
        InputState.Change(pad[control], 1f);
        InputState.Change(pad[control], 0f);
    }

    [Fact]
    public void Scheme_HoldsOneMapPerAnimatableAndFiltersLiveMaps()
    {
        ArticulationJoint a = Joint();
        ArticulationJoint b = Joint();
        Map(a);
        ControlMap_Movement mapB = Map(b);
        ControlMap_Movement newMapA = (ControlMap_Movement)a.CreateNewControlMap();
        // A second map for a replaces its first one. With that map gone, index 1 puts the new map
        // after mapB, giving [mapB, newMapA].
        scheme.RegisterControlMap(newMapA, 1);

        Assert.Equal(new List<ILiveControlMap> { mapB, newMapA }, scheme.GetControlMaps(true));
        Assert.Same(newMapA, scheme.GetControlMapForAnimatable(a));
        // After mapB is set not live, GetControlMaps(false) leaves it out, while true listed both
        // live maps.
        mapB.SetNotLive();
        Assert.Equal(new List<ILiveControlMap> { newMapA }, scheme.GetControlMaps(false));
        // Deregistering by animatable removes its map, so the index lookup gives -1.
        scheme.DeregisterControlMap(a);
        Assert.Equal(-1, scheme.GetIndexOfControlmap(newMapA));
    }

    [Fact]
    public void Sanitize_DropsMapsOfPartsNoLongerInTheProject()
    {
        ControlMap_Movement kept = Map(Joint());
        // This joint is made with new and not through the depot, so sanitizing drops its map and
        // keeps only the depot joint's map.
        Map(new ArticulationJoint());

        schemes.SanitizeControlSchemes();

        Assert.Equal(new List<ILiveControlMap> { kept }, scheme.GetControlMaps(true));
    }

    [Fact]
    public void Obscured_MotorUnderItsJointAndSiblingsOfTheFirstJoint()
    {
        Motor motor = depot.CreatePart<Motor>(null, Vector3.zero, Quaternion.identity);
        ArticulationJoint first = Joint();
        ArticulationJoint second = Joint();
        first.LinkMotor(motor);
        second.LinkMotor(motor);
        ControlMap_Movement secondMap = Map(second);
        ControlMap_Movement motorMap = Map(motor);
        ControlMap_Movement firstMap = Map(first);
        Map(Joint());

        // Maps are registered as second, motor, first, then an unlinked joint. The obscured list
        // keeps that order and holds only the motor and the first joint.
        Assert.Equal(new List<ILiveControlMap> { motorMap, firstMap }, scheme.GetObscuredControlMaps());
        // The motor is linked to both joints; the joint found to obscure it is the one it was
        // linked to first.
        Assert.Same(first, ObscuredAnimatableUtility.GetAnimatableThatObscuresAnimatable(motor, depot.GetAllAnimatables()));
        Assert.DoesNotContain(secondMap, scheme.GetObscuredControlMaps());
    }

    [Fact]
    public void Clone_GivesEachMapItsOwnInputActionsAndConfiguration()
    {
        ControlMap_Movement map = Map(Joint());
        Bind(map, "leftStick/x");

        ControlScheme clone = scheme.Clone();
        ControlMap_Movement cloneMap = (ControlMap_Movement)clone.GetControlMaps(true)[0];
        Bind(cloneMap, "leftTrigger");
        // Each map follows only its own binding: the stick drives the original to 1 and the
        // trigger drives the clone to 0.4.
        InputState.Change(pad["leftStick/x"], 1f);
        InputState.Change(pad.leftTrigger, 0.4f);

        // The clone's name is the source name with " copy" appended.
        Assert.Equal("Live copy", clone.name);
        Assert.NotSame(map.inputActions[0], cloneMap.inputActions[0]);
        Assert.Equal(1f, ((MovementDriverTarget)map.GetTarget()).targetMovement);
        Assert.Equal(0.4f, ((MovementDriverTarget)cloneMap.GetTarget()).targetMovement);
        // The original keeps its stick axis after the clone is rebound to a trigger, so the axis
        // configuration is not shared.
        Assert.IsType<StickMovementControlAxis>(map.liveControlAxis);
    }

    private static void RecordArea(int start, int end)
    {
        // A new AnimationManager is made on each call, so the selected clip and its record area
        // come fresh for every case.
        new AnimationManager().selectedAnimationClip = new BotAnimationClip("Clip", 30, 200) { recordAreaStart = start, recordAreaEnd = end };
    }

    [Theory]
    [InlineData(0, 100, 15, 15)]
    [InlineData(0, 20, 15, 3)]
    [InlineData(10, 20, 6, 2)]
    [InlineData(0, 5, -1, -1)]
    [InlineData(0, 4, -1, -1)]
    public void BlendTime_FitsTheRecordAreaShorteningBlendOutFirst(int start, int end, int blendIn, int blendOut)
    {
        RecordArea(start, end);

        // Cases: a 100-long area keeps 15 and 15. At 20 the blend out shrinks first, to 3, so the
        // pair totals 18. At 10 the blend out stops at 2 and the blend in drops to 6. Areas of 5
        // and 4 give null.
        Vector2Int? blend = scheme.GetBlendTime();

        Assert.Equal(blendIn < 0 ? (Vector2Int?)null : new Vector2Int(blendIn, blendOut), blend);
    }

    [Fact]
    public void BlendTime_SettersShortenTheOtherSide()
    {
        RecordArea(0, 100);

        scheme.SetBlendInTime(30);
        Assert.Equal(new Vector2Int(30, 15), scheme.GetBlendTime());
        // Raising the blend out to 80 cuts the blend in from 30 to 18, so the two still total 98
        // of the 100.
        scheme.SetBlendOutTime(80);
        Assert.Equal(new Vector2Int(18, 80), scheme.GetBlendTime());
        // A blend in of 1 is raised to 2, and the blend out stays at 80.
        scheme.SetBlendInTime(1);
        Assert.Equal(new Vector2Int(2, 80), scheme.GetBlendTime());
        // A blend in of 90 leaves a blend out of 8, again totalling 98.
        scheme.SetBlendInTime(90);
        Assert.Equal(new Vector2Int(90, 8), scheme.GetBlendTime());
    }
}
