using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BotTangoSerial;
using Bottango.Scripts.UI;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The hardware menu built and wired as a scene is, started by the stand-in, and driven as a user does.
/// </summary>
public class HardwareMenuTests : IDisposable
{
    readonly GameObject root = new GameObject("Canvas");
    readonly SerialCommsManager serial;
    readonly HardwareMenu menu;
    readonly HardwareMenuDriverDetails details;
    readonly HardwareMenuPortsList portsList;
    readonly GenericModal modal;
    readonly GameObject[] groups;
    readonly Transform cellParent;

    public HardwareMenuTests()
    {
        new EventsManager();
        new StudioUndo();
        serial = new GameObject("Serial").AddComponent<SerialCommsManager>();
        root.SetActive(false);

        modal = Add<GenericModal>(null);
        Transform m = modal.transform;
        Wire(modal, "modalRoot", Node("Root", m), "titleText", Text(m), "bodyText", Text(m), "buttonOne", Node("One", m),
            "buttonOneText", Text(m), "closeButton", Node("Close", m));

        menu = Add<HardwareMenu>(null);
        Transform h = menu.transform;
        groups = new[] { Node("Status", h), Node("Configure", h), Node("Log", h) };
        Transform configure = groups[1].transform;
        HardwareStatusMenu statusMenu = Add<HardwareStatusMenu>(groups[0].transform);
        Wire(statusMenu, "lineTemplate", Template<TextMeshProUGUI>(statusMenu.transform), "lineParent", statusMenu.transform);

        HardwareMenuDriversList driversList = Add<HardwareMenuDriversList>(configure);
        HardwareMenuDriverCell cell = Template<HardwareMenuDriverCell>(driversList.transform);
        cell.selectedTransition = Transition(cell.transform, "selected");
        cell.controllerName = Text(cell.transform);
        cell.controllerStatusIndicator = Add<ControllerStatusIndicator>(cell.transform, "statusTransition", Transition(cell.transform));
        cellParent = Node("Cells", driversList.transform).transform;
        Wire(driversList, "cellTemplate", cell, "cellParent", cellParent);

        portsList = Add<HardwareMenuPortsList>(configure);
        Wire(portsList, "portTemplate", Template<TextMeshProUGUI>(portsList.transform), "portParent", portsList.transform,
            "indicationPrompt", Node("Prompt", portsList.transform));

        details = Add<HardwareMenuDriverDetails>(configure);
        Transform d = details.transform;
        Animation refresh = details.gameObject.AddComponent<Animation>();
        details.gameObject.AddComponent<AnimationEventRelay>();
        refresh.clip = new AnimationClip { name = "Refresh" };
        refresh.clip.AddEvent(new AnimationEvent { functionName = "RelayAnimationEvent", stringParameter = "refresh", time = 0.1f });
        StudioIntInputField baud = Input<StudioIntInputField>(d), sampleRate = Input<StudioIntInputField>(d), port = Input<StudioIntInputField>(d);
        TMP_Dropdown connectionType = Add<TMP_Dropdown>(d), communicationType = Add<TMP_Dropdown>(d);
        JalveVioToggle live = Add<JalveVioToggle>(d, "stateTransition", Transition(null, "on"));
        Wire(details, "nameInputField", Input<StudioStringInputField>(d), "liveToggle", live, "liveStatusText", Text(d),
            "driverLiveOnLaunchToggle", Add<JalveVioToggle>(d, "stateTransition", Transition(null)), "communicationTypeDropdown", communicationType,
            "baudRateInputField", baud, "versionText", Text(d), "versionTextNetwork", Text(d), "connectionTypeDropdown", connectionType,
            "manualConnectParent", Node("Manual", d), "searchConnectParent", Node("Search", d), "searchDescriptionText", Text(d),
            "queryInput", Input<StudioStringInputField>(d), "selectPortButtonText", Text(d), "lastPortText", Text(d),
            "statusIndicator", Add<ControllerStatusIndicator>(d, "statusTransition", Transition(null)), "statusText", Text(d),
            "refreshAnimation", refresh, "networkedAnimationStrategyDropdown", Add<TMP_Dropdown>(d), "networkPort", port,
            "sampleRateInputField", sampleRate, "serialOnlyObjects", new[] { baud.gameObject, connectionType.gameObject }.ToList(),
            "networkOnlyObjects", new[] { sampleRate.gameObject, port.gameObject }.ToList());
        live.onToggled = details.HandleLiveToggle;
        connectionType.onValueChanged.AddListener(details.HandleConnectionTypeDropdownChanged);
        communicationType.onValueChanged.AddListener(details.HandleCommuncationTypeDropdownChanged);

        HardwareLogMenu logMenu = Add<HardwareLogMenu>(groups[2].transform);
        Wire(logMenu, "logText", Text(logMenu.transform));
        Wire(menu, "portsList", portsList, "driversList", driversList, "driverDetails", details, "statusMenu", statusMenu,
            "driverLogMenu", logMenu, "statusGroup", groups[0], "configureGroup", groups[1], "logGroup", groups[2],
            "statusTab", Tab(), "configureTab", Tab(), "logTab", Tab(), "statusNose", Node("N", h), "configureNose", Node("N", h), "logNose", Node("N", h));

        root.SetActive(true);
        StandInHost.RunFrame(0.02f);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
        UnityEngine.Object.Destroy(serial.gameObject);
    }

    static FieldInfo Field(object target, string name)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return field;
    }

    /// <summary>
    /// Sets serialized fields as the scene does: name, value, name, value...
    /// </summary>
    static void Wire(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Field(target, (string)pairs[i]).SetValue(target, pairs[i + 1]);
        }
    }

    static T Of<T>(object target, string name) => (T)Field(target, name).GetValue(target);

    GameObject Node(string name, Transform parent)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent ?? root.transform);
        return node;
    }

    T Add<T>(Transform parent, params object[] pairs) where T : Component
    {
        T component = Node(typeof(T).Name, parent).AddComponent<T>();
        Wire(component, pairs);
        return component;
    }

    TextMeshProUGUI Text(Transform parent) => Add<TextMeshProUGUI>(parent);

    T Template<T>(Transform parent) where T : Component
    {
        T template = Add<T>(parent);
        template.gameObject.SetActive(false);
        return template;
    }

    TransitionableObject Transition(Transform parent, params string[] states)
    {
        TransitionableObject transition = Add<TransitionableObject>(parent);
        Wire(transition, "stateObjects", states.Select(state => Node(state, transition.transform)).ToList());
        return transition;
    }

    ModeTab Tab() => Add<ModeTab>(menu.transform, "chosenTransition", Transition(null));

    T Input<T>(Transform parent) where T : Component
    {
        T field = Add<T>(parent);
        Wire(field, "inputField", field.gameObject.AddComponent<TMP_InputField>());
        return field;
    }

    void Type(string field, string text)
    {
        TMP_InputField input = Widget<TMP_InputField>(field);
        for (int i = 1; i <= text.Length; i++)
        {
            input.text = text.Substring(0, i);
        }
        input.onEndEdit.Invoke(input.text);
    }

    string Shown(string field) => Of<TextMeshProUGUI>(details, field).text;

    T Widget<T>(string field) where T : Component => Of<Component>(details, field).GetComponent<T>();

    string ShownGroups => string.Join(",", groups.Where(group => group.activeSelf).Select(group => group.name));

    string NameField => Widget<TMP_InputField>("nameInputField").text;

    SerialControllerMetaData Meta => serial.controllerMetaData[Of<SerialController>(details, "selectedController")];

    HardwareMenuDriverCell[] Cells => cellParent.gameObject.GetComponentsInChildren<HardwareMenuDriverCell>(true);

    string CellNames => string.Join(",", Cells.Select(cell => cell.controllerName.text + (cell.selectedTransition.state == "selected" ? "*" : "")));

    static string State(object owner, string field) => Of<TransitionableObject>(owner, field).state;

    [Fact]
    public void TabsSwitchTheirGroupsAndANewDriverIsSelectedAndUndoable()
    {
        Assert.Equal("Status", ShownGroups);
        menu.SetLog();
        Assert.Equal("Log", ShownGroups);
        Assert.Equal("inactive", State(Of<ModeTab>(menu, "statusTab"), "chosenTransition"));
        menu.SetConfigure();
        Assert.Equal("Configure", ShownGroups);

        Assert.Equal("Default Driver*", CellNames);
        menu.CreateController();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        Assert.Equal("New Driver", NameField);
        StudioUndo.Instance.Undo();
        Assert.Equal("Default Driver*", CellNames);
        Assert.Equal("Default Driver", NameField);
        StudioUndo.Instance.Redo();
        Assert.Equal("Default Driver,New Driver*", CellNames);

        menu.SetStatus();
        Assert.Equal(new[] { "Default Driver: ControllerNotLive", "New Driver: ControllerNotLive" },
            groups[0].GetComponentsInChildren<TextMeshProUGUI>().Select(line => line.text));
    }

    [Fact]
    public void RenamesShowInTheCellsWithUndoRedoAndACellClickSelectsItsDriver()
    {
        menu.SetConfigure();
        menu.CreateController();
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
        Type("nameInputField", "Base");
        Assert.Equal("Base*,Arm", CellNames);
    }

    [Theory]
    [InlineData(false, "off", "      Not Live. Toggle")]
    [InlineData(true, "error", "      No available ports contain the query: zzz.")]
    public void StatusTextAndIndicatorFollowTheDriversStatus(bool live, string indicator, string text)
    {
        menu.SetConfigure();
        Type("queryInput", "zzz");
        if (live)
        {
            Widget<JalveVioToggle>("liveToggle").HandleClick();
        }
        Assert.StartsWith(text, Shown("statusText"));
        Assert.Equal(live ? "ON" : "OFF", Shown("liveStatusText"));
        Assert.Equal(indicator, State(Of<object>(details, "statusIndicator"), "statusTransition"));
    }

    [Fact]
    public void AnExactPortIsPickedByIndicationAndTheSwitchIsUndoable()
    {
        serial.virtualPorts.AddRange(new[] { "/tmp/ttyHwPick", "/tmp/ttyHwOther" });
        menu.SetConfigure();
        Widget<JalveVioToggle>("liveToggle").HandleClick();
        Widget<TMP_Dropdown>("connectionTypeDropdown").value = 1;
        Assert.True(Meta.UseExactPath && Of<GameObject>(details, "manualConnectParent").activeSelf);
        Assert.False(Of<GameObject>(details, "searchConnectParent").activeSelf);
        Assert.Equal("      Select a port to connect to.", Shown("statusText"));

        details.HandleManualSelect();
        Assert.Equal("Cancel", Shown("selectPortButtonText"));
        TextMeshProUGUI[] ports = portsList.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        portsList.HandlePortClick(ports.Single(port => port.text == "/tmp/ttyHwPick"));
        portsList.HandlePortClick(ports.Single(port => port.text == "/tmp/ttyHwOther"));
        Assert.Equal("/tmp/ttyHwPick", Meta.SearchExactPath);
        Assert.Equal("Select Port", Shown("selectPortButtonText"));

        StudioUndo.Instance.Undo();
        Assert.False(Meta.UseExactPath);
        Assert.True(Of<GameObject>(details, "searchConnectParent").activeSelf);
        Assert.Equal(0, Widget<TMP_Dropdown>("connectionTypeDropdown").value);
    }

    [Fact]
    public void DeletingGoesThroughTheModalAndIsUndoableButNotForTheOnlyDriver()
    {
        menu.SetConfigure();
        details.HandleDelete();
        Assert.Equal("Only Driver", Of<TextMeshProUGUI>(modal, "titleText").text);
        modal.HandleButtonOne();
        Assert.False(Of<GameObject>(modal, "modalRoot").activeSelf);
        Assert.Single(serial.GetAllControllers());

        menu.CreateController();
        details.HandleDelete();
        Assert.Equal("Delete Driver?", Of<TextMeshProUGUI>(modal, "titleText").text);
        modal.HandleClose();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        details.HandleDelete();
        modal.HandleButtonOne();
        Assert.Equal("Default Driver*", CellNames);
        Assert.Equal("Default Driver", NameField);
        StudioUndo.Instance.Undo();
        Assert.Equal("Default Driver,New Driver*", CellNames);
        Assert.Equal("New Driver", NameField);
    }

    [Fact]
    public void ANetworkDriverConnectsAndTheLogShowsWhatItsBoardSends()
    {
        menu.SetConfigure();
        Widget<TMP_Dropdown>("communicationTypeDropdown").value = 1;
        Assert.True(Widget<Transform>("networkPort").gameObject.activeSelf);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Type("networkPort", port.ToString());
        Widget<JalveVioToggle>("liveToggle").HandleClick();
        Assert.StartsWith("      Port" + port + " was opened", Shown("statusText"));

        using TcpClient board = new TcpClient("127.0.0.1", port);
        new StreamWriter(board.GetStream()) { AutoFlush = true }.Write("handshake 0.5.0b commands\nhello\n");
        for (int i = 0; i < 250 && !Shown("statusText").Contains("Success"); i++)
        {
            StandInHost.RunFrame(0.02f);
            Thread.Sleep(20);
        }
        Assert.Equal("connected", State(Of<object>(details, "statusIndicator"), "statusTransition"));
        menu.SetLog();
        Assert.Equal("handshake 0.5.0b commands\nhello", groups[2].GetComponentInChildren<TextMeshProUGUI>().text);
    }

    [Fact]
    public void AnActivatableMenuOpensOnlyForItsOwnType()
    {
        GameObject node = Node("Menu", null);
        node.SetActive(false);
        TransitionableObject transition = Transition(node.transform, "active");
        node.AddComponent<ActivatableBaseMenu>();
        Wire(node.GetComponent<ActivatableBaseMenu>(), "activeTransition", transition);
        node.SetActive(true);
        GameObject panel = transition.transform.GetChild(0).gameObject;
        Assert.False(panel.activeSelf);

        foreach ((Type menuType, bool open) in new[] { (typeof(ActivatableBaseMenu), true), (typeof(HardwareMenu), false),
            (typeof(ActivatableBaseMenu), true), (null, false) })
        {
            EventsManager.Instance.SendEvent(new UIEvent_MenuBecameActive(menuType));
            StandInHost.RunFrame(0.2f);
            Assert.Equal(open, panel.activeSelf);
        }
    }
}
