/*
 * Tests live control maps driven by an added Gamepad. It covers movement maps through stick,
 * analog and digital axes; on/off and trigger maps for each control type; dimensional maps for
 * pose blends; and axes being dropped and rebuilt when the pad is removed and added. Setup matches
 * the scheme tests, with one "Live" scheme, plus a fixed Time.deltaTime. A map is bound by
 * starting a rebind and pressing then releasing a control; values are then set with
 * InputState.Change.
 */
using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

public class LiveInputTests : IDisposable
{
    private readonly PartDepot depot;
    private readonly ControlSchemeManager schemes;
    private Gamepad pad;

    public LiveInputTests()
    {
        new EventsManager();
        new LogManager();
        depot = new PartDepot();
        schemes = new ControlSchemeManager();
        schemes.controlSchemes.Add(new ControlScheme("Live"));
        pad = InputSystem.AddDevice<Gamepad>();
        // A fixed frame time gives repeatable results for the digital-button case, which expects
        // 0.25 after one press.
        Time.deltaTime = 0.25f;
    }

    public void Dispose()
    {
        LiveInputUtilities.CancelActiveRebind();
        InputSystem.RemoveDevice(pad);
        schemes.Dispose();
    }

    /// <summary>
    /// Makes the part's map, registers it in the scheme and rebinds it to the control.
    /// </summary>
    private ILiveControlMap MapFor(IAnimatable animatable, string control)
    {
        ILiveControlMap map = animatable.CreateNewControlMap();
        schemes.controlSchemes[0].RegisterControlMap(map);
        // Fails the test unless the press and release complete the rebind.
        Assert.True(Rebind(done => ((AbstractControlMap)map).Rebind(done), control));
        return map;
    }

    private bool Rebind(Action<Action> rebind, string control)
    {
        bool completed = false;
        // The rebind finishes during the InputState changes, so the flag can be read as soon as
        // they return.
        rebind(() => completed = true);
        Set(control, 1f);
        Set(control, 0f);
        return completed;
    }

    private void Set(string control, float value)
    {
        InputState.Change(pad[control], value);
    }

    private static float Movement(ILiveControlMap map)
    {
        return (map.GetTarget() as MovementDriverTarget).targetMovement;
    }

    [Theory]
    [InlineData("leftStick/x", 0.5f, typeof(StickMovementControlAxis), 0.75f)]
    [InlineData("leftTrigger", 0.8f, typeof(AnalogButtonMovementControlAxis), 0.8f)]
    [InlineData("buttonSouth", 1f, typeof(DigitalButtonMovementControlAxis), 0.25f)]
    public void Movement_FollowsTheBoundControlThroughTheAxisOfItsType(string control, float value, Type axisType, float expected)
    {
        ArticulationJoint joint = depot.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        ILiveControlMap map = MapFor(joint, control);

        Set(control, value);

        Assert.IsType(axisType, ((ControlMap_Movement)map).liveControlAxis);
        Assert.Equal(expected, Movement(map), 3);
    }

    [Fact]
    public void Movement_SecondBindingTakesOnlyTheTypeTheAxisAllows()
    {
        ControlMap_Movement map = (ControlMap_Movement)MapFor(depot.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity), "leftTrigger");
        ((AnalogButtonMovementControlAxis_SerializedConfiguration)map.liveControlAxis.GetSerializedConfiguration()).controlType =
            AnalogButtonMovementControlAxis_SerializedConfiguration.ControlType.TwoAnalogButton;

        // Switching to two analog buttons opens a second binding slot, empty until bound.
        Assert.Equal("", map.GetBindingDisplayName(1));
        bool completed = false;
        map.Rebind(() => completed = true, 1);
        Set("buttonSouth", 1f);
        Set("leftStick/x", 1f);
        // A digital button and a stick don't fit this axis type, so the rebind keeps waiting until
        // an analog trigger arrives.
        Assert.False(completed);
        Set("rightTrigger", 1f);
        Assert.True(completed);

        Set("leftTrigger", 0.2f);
        Set("rightTrigger", 0.8f);
        // With left 0.2 and right 0.8, the movement reads 0.8.
        Assert.Equal(0.8f, Movement(map), 3);
        // Both slots now count as bound.
        Assert.Equal(new List<int> { 0, 1 }, map.GetAllBindingIndexes(true));
    }

    [Theory]
    [InlineData("buttonSouth", 0, false, new[] { true, true, false, true })]
    [InlineData("buttonSouth", 0, true, new[] { false, false, true, false })]
    [InlineData("buttonSouth", 1, false, new[] { true, true, true, false })]
    [InlineData("leftTrigger", 0, true, new[] { false, false, true, false })]
    [InlineData("leftTrigger", 1, false, new[] { true, true, true, false })]
    public void OnOff_HoldsTogglesAndInverts(string control, int controlType, bool inverted, bool[] expected)
    {
        OnOffEventCaster caster = depot.CreatePart<OnOffEventCaster>(null, Vector3.zero, Quaternion.identity);
        ILiveControlMap map = caster.CreateNewControlMap();
        bool completed = false;
        ((ControlMap_OnOff)map).Rebind(() => completed = true);
        Set("leftStick/x", 1f);
        Assert.False(completed);
        Assert.True(Rebind(done => ((ControlMap_OnOff)map).Rebind(done), control));
        var config = (AnalogButtonOnOffControlAxis_SerializedConfiguration)((ControlMap_OnOff)map).liveControlAxis.GetSerializedConfiguration();
        // With presses 1, 1, 0, 1, type 0 follows the press (on, on, off, on), and type 1 flips on
        // each new press (on, on, on, off). Inverted reverses type 0's output.
        config.controlType = (AnalogButtonOnOffControlAxis_SerializedConfiguration.ControlType)controlType;
        config.inverted = inverted;
        bool before = ((OnOffDriverTarget)map.GetTarget()).on;
        int signals = 0;
        map.BeginSignalOnInput(() => signals++);

        float[] presses = { 1f, 1f, 0f, 1f };
        for (int i = 0; i < presses.Length; i++)
        {
            Set(control, presses[i]);
            Assert.Equal(expected[i], ((OnOffDriverTarget)map.GetTarget()).on);
        }
        // The signal count equals the number of steps whose state differs from the one read before
        // signalling began.
        Assert.Equal(Array.FindAll(expected, on => on != before).Length, signals);
    }

    [Theory]
    [InlineData("buttonSouth", 0, new[] { true, false, false, false })]
    [InlineData("buttonSouth", 1, new[] { false, false, true, false })]
    [InlineData("buttonSouth", 2, new[] { true, false, true, false })]
    [InlineData("leftTrigger", 1, new[] { false, false, true, false })]
    [InlineData("leftTrigger", 2, new[] { true, false, true, false })]
    public void Trigger_FiresOnceForEachChosenEdge(string control, int controlType, bool[] expected)
    {
        TriggerEventCaster caster = depot.CreatePart<TriggerEventCaster>(null, Vector3.zero, Quaternion.identity);
        ILiveControlMap map = MapFor(caster, control);
        ((AnalogButtonTriggerControlAxis_SerializedConfiguration)((ControlMap_Trigger)map).liveControlAxis.GetSerializedConfiguration()).controlType =
            (AnalogButtonTriggerControlAxis_SerializedConfiguration.ControlType)controlType;
        int signals = 0;
        map.BeginSignalOnInput(() => signals++);

        // Type 0 fires on the first press only, type 1 on the first release, and type 2 on both. A
        // trigger target shows only at a step that fired.
        float[] presses = { 1f, 1f, 0f, 0f };
        for (int i = 0; i < presses.Length; i++)
        {
            Set(control, presses[i]);
            Assert.Equal(expected[i], map.GetTarget() is TriggerDriverTarget);
        }
        Assert.Equal(Array.FindAll(expected, fired => fired).Length, signals);
    }

    [Fact]
    public void Dimensional_CombinesSubMapsAndEditsDimensions()
    {
        PoseBlend blend = depot.CreatePart<PoseBlend>(null, Vector3.zero, Quaternion.identity);
        blend.blendDimensions = BlendProxyType.XY;
        ControlMap_DimensionalMovement map = (ControlMap_DimensionalMovement)blend.CreateNewControlMap();
        // An XY blend lists slots 0 and 2 as unbound, one per dimension, and none as bound.
        Assert.Equal(new List<int> { 0, 2 }, map.GetAllBindingIndexes(false));
        Assert.Empty(map.GetAllBindingIndexes(true));

        Assert.True(Rebind(done => map.Rebind(done, 0), "leftStick/x"));
        // With only X bound, the map does not yet report its device connected.
        Assert.False(map.DeviceConnected);
        Assert.True(Rebind(done => map.Rebind(done, 2), "leftStick/y"));
        Assert.IsType<DimensionalMovementWrapperControlAxis>(map.liveControlAxis);
        Assert.Equal(new List<int> { 0, 2 }, map.GetAllBindingIndexes(true));
        Assert.Equal("Y", map.GetBindingDimensionName(2));

        int signals = 0;
        map.BeginSignalOnInput(() => signals++);
        map.GetTarget();
        // Reading the target alone does not signal.
        Assert.Equal(0, signals);
        Set("leftStick/x", 1f);
        Set("leftStick/y", -1f);
        // X at 1 gives 1 and Y at -1 gives 0, as each -1..1 stick axis maps onto 0..1. The two
        // changes together give one signal.
        Assert.Equal(new List<float> { 1f, 0f }, ((DimensionalDriverTarget)map.GetTarget()).dimensionMovements);
        Assert.Equal(1, signals);

        // Disposed, the map keeps no axis: a device change builds new ones.
        ILiveControlAxis axis = map.liveControlAxis;
        ILiveControlAxis subAxis = map.subMaps[0].liveControlAxis;
        map.Dispose();
        map.HandleDeviceStateChanged();
        Assert.NotSame(axis, Assert.IsType<DimensionalMovementWrapperControlAxis>(map.liveControlAxis));
        Assert.NotSame(subAxis, map.subMaps[0].liveControlAxis);

        ControlMap_Movement x = map.subMaps[0];
        ControlMap_Movement y = map.subMaps[1];
        ControlMap_Movement added = map.AddDimension();
        map.SwapDimension(0, 2);
        // SwapDimension(0, 2) moves the first dimension to the end and shifts the others down,
        // rather than exchanging the two.
        Assert.Equal(new List<ControlMap_Movement> { y, added, x }, map.subMaps);
        Assert.Same(x, map.RemoveDimension(2));
        // RemoveDimension returns the removed map; RestoreDimension puts it back at the given
        // index.
        map.RestoreDimension(x, 0);
        Assert.Equal(new List<ControlMap_Movement> { x, y, added }, map.subMaps);
        // Each dimension owns two overall binding slots, so the third has 4 and 5.
        Assert.Equal(new List<int> { 4, 5 }, map.GetOverallBindingIndexesForSubmap(added));
    }

    [Fact]
    public void Dimensional_XOnlyBlendBindsItsOneControlToXAndFollowsIt()
    {
        PoseBlend blend = depot.CreatePart<PoseBlend>(null, Vector3.zero, Quaternion.identity);
        blend.blendDimensions = BlendProxyType.X_only;
        ControlMap_DimensionalMovement map = (ControlMap_DimensionalMovement)blend.CreateNewControlMap();

        Assert.True(Rebind(done => map.Rebind(done, 0), "rightStick/x"));
        Set("rightStick/x", 1f);

        // The single binding drives X to 1, and the target still carries a second movement, 0.
        Assert.Equal(new List<float> { 1f, 0f }, ((DimensionalDriverTarget)map.GetTarget()).dimensionMovements);
    }

    [Fact]
    public void Device_UnpluggedDropsTheAxisAndPluggedBackRebuildsItWithItsConfiguration()
    {
        ArticulationJoint joint = depot.CreatePart<ArticulationJoint>(null, Vector3.zero, Quaternion.identity);
        ControlMap_Movement map = (ControlMap_Movement)MapFor(joint, "leftStick/x");
        ((StickMovementControlAxis_SerializedConfiguration)map.liveControlAxis.GetSerializedConfiguration()).minRange = 1f;
        ((StickMovementControlAxis_SerializedConfiguration)map.liveControlAxis.GetSerializedConfiguration()).maxRange = 0f;
        // Min 1 and max 0 reverse the range: stick 0.5 would give 0.75 and gives 0.25 instead.
        Assert.Equal("Left Stick X [Gamepad]", map.GetBindingDisplayName(0));
        // Sets the driver's target to 0.3 directly, to see what the map reports once its axis is
        // gone.
        joint.GetAnimatableDriver().ExpressTarget(new MovementDriverTarget(joint.GetAnimatableDriver(), 0.3f));

        // A new EventsManager, so the last-sent event can only come from the removal.
        new EventsManager();
        InputSystem.RemoveDevice(pad);
        Assert.Same(map, EventsManager.Instance.GetLastSentEvent<UIEvent_ControlMapDeviceConnectionStateChanged>().controlMap);
        Assert.Null(map.liveControlAxis);
        Assert.False(map.DeviceConnected);
        Assert.Equal(0.3f, Movement(map));
        // Without the device, the display name falls back to the raw control path.
        Assert.Equal("leftStick/x [Gamepad]", map.GetBindingDisplayName(0));

        new EventsManager();
        pad = InputSystem.AddDevice<Gamepad>();
        Assert.NotNull(EventsManager.Instance.GetLastSentEvent<UIEvent_ControlMapDeviceConnectionStateChanged>());
        Set("leftStick/x", 0.5f);
        // The rebuilt axis still has the reversed range: 0.5 gives 0.25, so the configuration
        // survived the unplug.
        Assert.Equal(0.25f, Movement(map), 3);
    }
}
