/*
 * Drives the hardware menu of a StudioScene as a user would. It covers tabs; creating, renaming
 * and deleting drivers with undo; the status text and indicator; picking an exact port; a network
 * driver connecting over local TCP; and a menu that opens only for its own type. Private fields of
 * the menu objects are read by reflection through Of. Text is typed one prefix at a time and
 * committed with onEndEdit, and frames are advanced with StandInHost.RunFrame so transitions and
 * refreshes run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BotTangoSerial;
using Bottango.Scripts.UI;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The hardware menu of the studio's scene, started by the stand-in, and driven as a user does.
/// </summary>
public class HardwareMenuTests : StudioScene
{
    static SerialCommsManager serial => SerialCommsManager.Instance;

    public HardwareMenuTests()
    {
        // Activates the scene and runs one 0.02 frame, so its objects have started before a test
        // drives them.
        root.SetActive(true);
        StandInHost.RunFrame(0.02f);
    }

    /// <summary>
    /// Looks the field up by name on the runtime type, public or not, and casts its value to T.
    /// </summary>
    static T Of<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    void Type(string field, string text)
    {
        TMP_InputField input = Widget<TMP_InputField>(field);
        // Sets each prefix in turn, as keystrokes would, so handlers that react to every change
        // see each step.
        for (int i = 1; i <= text.Length; i++)
        {
            input.text = text.Substring(0, i);
        }
        // Commits the final text. The rename test shows that one Type call makes one undo step.
        input.onEndEdit.Invoke(input.text);
    }

    string Shown(string field) => Of<TextMeshProUGUI>(details, field).text;

    T Widget<T>(string field) where T : Component => Of<Component>(details, field).GetComponent<T>();

    /// <summary>
    /// Names of the active groups joined by commas, e.g. "Status" or "Configure".
    /// </summary>
    string ShownGroups => string.Join(",", groups.Where(group => group.activeInHierarchy).Select(group => group.name));

    string NameField => Widget<TMP_InputField>("nameInputField").text;

    /// <summary>
    /// Serial metadata of the controller that the details panel has selected.
    /// </summary>
    SerialControllerMetaData Meta => serial.controllerMetaData[Of<SerialController>(details, "selectedController")];

    HardwareMenuDriverCell[] Cells => cellParent.gameObject.GetComponentsInChildren<HardwareMenuDriverCell>(true);

    /// <summary>
    /// Each cell's driver name, with * after the selected one, e.g. "Default Driver,New Driver*".
    /// </summary>
    string CellNames => string.Join(",", Cells.Select(cell => cell.controllerName.text + (cell.selectedTransition.state == "selected" ? "*" : "")));

    static string State(object owner, string field) => Of<TransitionableObject>(owner, field).state;

    [Fact]
    public void TabsSwitchTheirGroupsAndANewDriverIsSelectedAndUndoable()
    {
        Assert.Equal("Status", ShownGroups);
        menu.SetLog();
        Assert.Equal("Log", ShownGroups);
        // Leaving the Status tab puts its chosen transition in the inactive state.
        Assert.Equal("inactive", State(Of<ModeTab>(menu, "statusTab"), "chosenTransition"));
        menu.SetConfigure();
        Assert.Equal("Configure", ShownGroups);

        Assert.Equal("Default Driver*", CellNames);
        // The new driver is added, selected and shown in the name field; undo takes it out and
        // selects the default driver again.
        menu.CreateController();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        Assert.Equal("New Driver", NameField);
        StudioUndo.Instance.Undo();
        Assert.Equal("Default Driver*", CellNames);
        Assert.Equal("Default Driver", NameField);
        StudioUndo.Instance.Redo();
        Assert.Equal("Default Driver,New Driver*", CellNames);

        menu.SetStatus();
        // The status tab lists every driver with its state, both not live here.
        Assert.Equal(new[] { "Default Driver: ControllerNotLive", "New Driver: ControllerNotLive" },
            groups[0].GetComponentsInChildren<TextMeshProUGUI>().Select(line => line.text));
    }

    [Fact]
    public void RenamesShowInTheCellsWithUndoRedoAndACellClickSelectsItsDriver()
    {
        menu.SetConfigure();
        menu.CreateController();
        // A rename shows in the cell at once, and one undo brings back "New Driver".
        Type("nameInputField", "Arm");
        Assert.Equal("Default Driver,Arm*", CellNames);
        StudioUndo.Instance.Undo();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        Assert.Equal("New Driver", NameField);
        StudioUndo.Instance.Redo();
        Assert.Equal("Default Driver,Arm*", CellNames);

        // The details follow the selection at the refresh animation's event.
        Cells[0].HandleClick();
        Assert.Equal("Default Driver*,Arm", CellNames);
        Assert.Equal("Default Driver", NameField);
        // After the click-selection, typing renames the default driver, not the new one.
        Type("nameInputField", "Base");
        Assert.Equal("Base*,Arm", CellNames);
    }

    [Theory]
    [InlineData(false, "off", "      Not Live. Toggle")]
    [InlineData(true, "error", "      No available ports contain the query: zzz.")]
    public void StatusTextAndIndicatorFollowTheDriversStatus(bool live, string indicator, string text)
    {
        menu.SetConfigure();
        // The launch toggle and the query are two undo steps; undoing both and redoing both must
        // restore the toggle's "on" state and the 'zzz' search text.
        Widget<JalveVioToggle>("driverLiveOnLaunchToggle").HandleClick();
        Type("queryInput", "zzz");
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Undo();
        StudioUndo.Instance.Redo();
        StudioUndo.Instance.Redo();
        Assert.Equal(("on", true), (State(Widget<JalveVioToggle>("driverLiveOnLaunchToggle"), "stateTransition"), Shown("searchDescriptionText").Contains("'zzz'")));
        if (live)
        {
            // Going live with the query "zzz" matches no port, so the status shows the error text
            // and indicator.
            Widget<JalveVioToggle>("liveToggle").HandleClick();
        }
        Assert.StartsWith(text, Shown("statusText"));
        Assert.Equal(live ? "ON" : "OFF", Shown("liveStatusText"));
        Assert.Equal(indicator, State(Of<object>(details, "statusIndicator"), "statusTransition"));
        // Setting live from code rather than the toggle still flips the live text, so the panel
        // follows the driver's state.
        serial.SetControllerLive(serial.GetDefaultController(), !live);
        Assert.Equal(live ? "OFF" : "ON", Shown("liveStatusText"));
    }

    [Fact]
    public void AnExactPortIsPickedByIndicationAndTheSwitchIsUndoable()
    {
        // Adds two virtual port paths for the port list to offer.
        serial.virtualPorts.AddRange(new[] { "/tmp/ttyHwPick", "/tmp/ttyHwOther" });
        menu.SetConfigure();
        Widget<JalveVioToggle>("liveToggle").HandleClick();
        // Choice 1 switches to an exact path: the manual-connect group shows and the search group
        // hides.
        Widget<TMP_Dropdown>("connectionTypeDropdown").value = 1;
        Assert.True(Meta.UseExactPath && Of<GameObject>(details, "manualConnectParent").activeInHierarchy);
        Assert.False(Of<GameObject>(details, "searchConnectParent").activeInHierarchy);
        Assert.Equal("      Select a port to connect to.", Shown("statusText"));

        // Opening the port list turns its button into Cancel.
        details.HandleManualSelect();
        Assert.Equal("Cancel", Shown("selectPortButtonText"));
        TextMeshProUGUI[] ports = portsList.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        portsList.HandlePortClick(ports.Single(port => port.text == "/tmp/ttyHwPick"));
        portsList.HandlePortClick(ports.Single(port => port.text == "/tmp/ttyHwOther"));
        // Only the first click counts: after it, the button is back to Select Port and the click
        // on the other port leaves the picked path.
        Assert.Equal("/tmp/ttyHwPick", Meta.SearchExactPath);
        Assert.Equal("Select Port", Shown("selectPortButtonText"));

        // One undo already turns exact-path mode off and sets the dropdown back to 0.
        StudioUndo.Instance.Undo();
        Assert.False(Meta.UseExactPath);
        Assert.True(Of<GameObject>(details, "searchConnectParent").activeInHierarchy);
        Assert.Equal(0, Widget<TMP_Dropdown>("connectionTypeDropdown").value);
        StudioUndo.Instance.Redo();
        Assert.True(Of<GameObject>(details, "manualConnectParent").activeInHierarchy);
    }

    [Fact]
    public void DeletingGoesThroughTheModalAndIsUndoableButNotForTheOnlyDriver()
    {
        menu.SetConfigure();
        details.HandleDelete();
        // With only one driver, delete opens the "Only Driver" modal; its first button just closes
        // it and the driver stays.
        Assert.Equal("Only Driver", Of<TextMeshProUGUI>(modal, "titleText").text);
        modal.HandleButtonOne();
        Assert.False(Of<GameObject>(modal, "modalRoot").activeInHierarchy);
        Assert.Single(serial.GetAllControllers());

        menu.CreateController();
        TriggerEventCaster bell = PartDepot.Instance.CreatePart<TriggerEventCaster>(null, Vector3.one, Quaternion.identity);
        // A part bound to the new driver checks where its binding goes when that driver is
        // deleted.
        bell.serialController = serial.GetAllControllers()[1];
        details.HandleDelete();
        Assert.Equal("Delete Driver?", Of<TextMeshProUGUI>(modal, "titleText").text);
        // Closing the modal cancels, so both drivers stay.
        modal.HandleClose();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        details.HandleDelete();
        modal.HandleButtonOne();
        Assert.Equal("Default Driver*", CellNames);
        Assert.Equal("Default Driver", NameField);
        // Deleting the driver moves the bound part to the default driver; undo returns it to the
        // restored one.
        Assert.Same(serial.GetDefaultController(), bell.serialEffector.Controller);
        StudioUndo.Instance.Undo();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        Assert.Equal("New Driver", NameField);
        Assert.Same(serial.GetAllControllers()[1], bell.serialEffector.Controller);
    }

    [Fact]
    public void ANetworkDriverConnectsAndTheLogShowsWhatItsBoardSends()
    {
        menu.SetConfigure();
        // Choice 1 switches to network communication and shows the port field.
        Widget<TMP_Dropdown>("communicationTypeDropdown").value = 1;
        Assert.True(Widget<Transform>("networkPort").gameObject.activeInHierarchy);
        // Listening on port 0 makes the OS pick a free port, which is read and released so the
        // driver can open it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // 70000 and 70001 are above 65535, the largest TCP port; after going live on 70001 and a 2
        // s frame, the status reports the port could not be opened.
        Type("networkPort", "70000");
        Widget<JalveVioToggle>("liveToggle").HandleClick();
        Type("networkPort", "70001");
        StandInHost.RunFrame(2f);
        Assert.StartsWith("      Unable to open port 70001", Shown("statusText"));
        Type("networkPort", port.ToString());
        StandInHost.RunFrame(2f);
        Assert.StartsWith("      Port" + port + " was opened", Shown("statusText"));

        using TcpClient board = new TcpClient("127.0.0.1", port);
        new StreamWriter(board.GetStream()) { AutoFlush = true }.Write("handshake 0.5.0b commands\nhello\n");
        // Polls up to 250 times, each a 0.02 frame plus a 20 ms sleep (about 5 s), until the
        // status text reports success.
        for (int i = 0; i < 250 && !Shown("statusText").Contains("Success"); i++)
        {
            StandInHost.RunFrame(0.02f);
            Thread.Sleep(20);
        }
        Assert.Equal("connected", State(Of<object>(details, "statusIndicator"), "statusTransition"));
        menu.SetLog();
        // The Log group (index 2) shows the received lines joined by newlines, without the
        // trailing one.
        Assert.Equal("handshake 0.5.0b commands\nhello", groups[2].GetComponentsInChildren<TextMeshProUGUI>()[0].text);
    }

    [Fact]
    public void AnActivatableMenuOpensOnlyForItsOwnType()
    {
        // The node stays inactive while the menu component is added and wired, so the component is
        // only enabled once activeTransition is set.
        GameObject node = Node("Menu", null);
        node.SetActive(false);
        TransitionableObject transition = Transition(node.transform, "active");
        node.AddComponent<ActivatableBaseMenu>();
        Wire(node.GetComponent<ActivatableBaseMenu>(), "activeTransition", transition);
        node.SetActive(true);
        // Index 0 is the transition's own transform, so index 1 is its first child, the panel.
        GameObject panel = transition.gameObject.GetComponentsInChildren<Transform>(true)[1].gameObject;
        Assert.False(panel.activeInHierarchy);

        // Own type opens the panel, HardwareMenu closes it, own type opens it again, and null
        // closes it.
        foreach ((Type menuType, bool open) in new[] { (typeof(ActivatableBaseMenu), true), (typeof(HardwareMenu), false),
            (typeof(ActivatableBaseMenu), true), (null, false) })
        {
            EventsManager.Instance.SendEvent(new UIEvent_MenuBecameActive(menuType));
            // A 0.2 frame lets the transition finish before the panel is checked.
            StandInHost.RunFrame(0.2f);
            Assert.Equal(open, panel.activeInHierarchy);
        }
    }
}
