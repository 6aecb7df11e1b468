/*
 * Builds a studio scene in code, with every object a child GameObject under one root named
 * "Canvas" that starts inactive, so no component wakes until the caller activates the root. Add
 * makes a node named after its component type, and Wire fills private serialized fields by
 * reflection from name/value pairs. The constructor builds the startup object, a modal and the
 * hardware menu with its status, configure and log groups. It then builds a timeline whose
 * behaviours all draw on one shared pool of field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bottango.Scripts.UI;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Transitionable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The studio's scene as Unity loads it: its objects under one inactive root, their serialized fields wired.
/// StudioStartup comes first, so the managers exist before the others wake when the root is activated.
/// </summary>
public class StudioScene : IDisposable
{
    public readonly GameObject root = new GameObject("Canvas");
    public readonly GenericModal modal;
    public readonly HardwareMenu menu;
    public readonly GameObject[] groups;
    public readonly Transform cellParent;
    public readonly HardwareMenuPortsList portsList;
    public readonly HardwareMenuDriverDetails details;
    public readonly Sprite selected = new Sprite(), unselected = new Sprite(), offSelected = new Sprite(), offUnselected = new Sprite();
    public readonly Sprite errorable = new Sprite(), solid = new Sprite();
    /// <summary>
    /// content is a RectTransform inside the graph that holds the keyframes and the timeline
    /// templates; maskAnchor is a bare RectTransform under the timeline node.
    /// </summary>
    public readonly RectTransform content, maskAnchor;
    public readonly TimeStampView time;
    public readonly AnimationTracksView tracks;
    public readonly ScrollRect scroll;
    public readonly UIBoxSelection box;
    public readonly AnimationKeyframesView_Graph graph;
    public readonly AnimationMasterKeyframesView master;
    public readonly AnimationPanel panel;
    public readonly UILineRenderer lineTemplate;

    public StudioScene(bool renderMovementOnly = true)
    {
        // With the root inactive, components added below it do not run Awake or OnEnable until
        // root.SetActive(true), so every field is wired before any of their code reads it.
        root.SetActive(false);
        Add<StudioStartup>(null);

        modal = Add<GenericModal>(null);
        Transform m = modal.transform;
        Wire(modal, "modalRoot", Node("Root", m), "titleText", Text(m), "bodyText", Text(m), "buttonOne", Node("One", m),
            "buttonOneText", Text(m), "closeButton", Node("Close", m));

        menu = Add<HardwareMenu>(null);
        Transform h = menu.transform;
        // Order matters: index 0 is Status, 1 Configure and 2 Log, and the lines below and the
        // menu's group fields use those indices.
        groups = new[] { Node("Status", h), Node("Configure", h), Node("Log", h) };
        Transform configure = groups[1].transform;
        HardwareStatusMenu statusMenu = Add<HardwareStatusMenu>(groups[0].transform);
        Wire(statusMenu, "lineTemplate", Template<TextMeshProUGUI>(statusMenu.transform), "lineParent", statusMenu.transform);

        HardwareMenuDriversList driversList = Add<HardwareMenuDriversList>(configure);
        HardwareMenuDriverCell cell = Template<HardwareMenuDriverCell>(driversList.transform);
        // The selected transition has one state object, "selected"; the status indicator's
        // transition has none, and Add wires it through its pairs.
        Wire(cell, "selectedTransition", Transition(cell.transform, "selected"), "controllerName", Text(cell.transform),
            "controllerStatusIndicator", Add<ControllerStatusIndicator>(cell.transform, "statusTransition", Transition(cell.transform)));
        cellParent = Node("Cells", driversList.transform).transform;
        Wire(driversList, "cellTemplate", cell, "cellParent", cellParent);

        portsList = Add<HardwareMenuPortsList>(configure);
        Wire(portsList, "portTemplate", Template<TextMeshProUGUI>(portsList.transform), "portParent", portsList.transform,
            "indicationPrompt", Node("Prompt", portsList.transform));

        details = Add<HardwareMenuDriverDetails>(configure);
        Transform d = details.transform;
        // The clip's event at 0.1 s calls RelayAnimationEvent with "refresh" on the components of
        // the details object, which is why AnimationEventRelay is added beside the Animation.
        Animation refresh = details.gameObject.AddComponent<Animation>();
        details.gameObject.AddComponent<AnimationEventRelay>();
        refresh.clip = new AnimationClip { name = "Refresh" };
        refresh.clip.AddEvent(new AnimationEvent { functionName = "RelayAnimationEvent", stringParameter = "refresh", time = 0.1f });
        StudioIntInputField baud = Input<StudioIntInputField>(d), sampleRate = Input<StudioIntInputField>(d), port = Input<StudioIntInputField>(d);
        TMP_Dropdown connectionType = Add<TMP_Dropdown>(d), communicationType = Add<TMP_Dropdown>(d), strategy = Add<TMP_Dropdown>(d);
        // The live toggle's transition has one state, "on"; with a null parent both toggle
        // transitions go directly under the root, not under the details node.
        JalveVioToggle live = Add<JalveVioToggle>(d, "stateTransition", Transition(null, "on"));
        JalveVioToggle liveOnLaunch = Add<JalveVioToggle>(d, "stateTransition", Transition(null));
        // The serial-only list holds the game objects of the baud and connection-type controls,
        // the network-only list those of the sample-rate and port controls.
        Wire(details, "nameInputField", Input<StudioStringInputField>(d), "liveToggle", live, "liveStatusText", Text(d),
            "driverLiveOnLaunchToggle", liveOnLaunch, "communicationTypeDropdown", communicationType,
            "baudRateInputField", baud, "versionText", Text(d), "versionTextNetwork", Text(d), "connectionTypeDropdown", connectionType,
            "manualConnectParent", Node("Manual", d), "searchConnectParent", Node("Search", d), "searchDescriptionText", Text(d),
            "queryInput", Input<StudioStringInputField>(d), "selectPortButtonText", Text(d), "lastPortText", Text(d),
            "statusIndicator", Add<ControllerStatusIndicator>(d, "statusTransition", Transition(null)), "statusText", Text(d),
            "refreshAnimation", refresh, "networkedAnimationStrategyDropdown", strategy, "networkPort", port,
            "sampleRateInputField", sampleRate, "serialOnlyObjects", new[] { baud.gameObject, connectionType.gameObject }.ToList(),
            "networkOnlyObjects", new[] { sampleRate.gameObject, port.gameObject }.ToList());
        // Handlers are hooked after wiring; onToggled is assigned, replacing any earlier delegate,
        // while the dropdowns add listeners.
        live.onToggled = details.HandleLiveToggle;
        liveOnLaunch.onToggled = details.HandleDriverLiveOnLaunch;
        strategy.onValueChanged.AddListener(details.HandleNetworkAnimationStrategyDropdownChanged);
        connectionType.onValueChanged.AddListener(details.HandleConnectionTypeDropdownChanged);
        communicationType.onValueChanged.AddListener(details.HandleCommuncationTypeDropdownChanged);

        HardwareLogMenu logMenu = Add<HardwareLogMenu>(groups[2].transform);
        Wire(logMenu, "logText", Text(logMenu.transform));
        // The three tabs are children of the menu, each with its own chosen transition under the
        // root; the three noses are separate nodes that all share the name "N".
        Wire(menu, "portsList", portsList, "driversList", driversList, "driverDetails", details, "statusMenu", statusMenu,
            "driverLogMenu", logMenu, "statusGroup", groups[0], "configureGroup", groups[1], "logGroup", groups[2],
            "statusTab", Tab(), "configureTab", Tab(), "logTab", Tab(), "statusNose", Node("N", h), "configureNose", Node("N", h), "logNose", Node("N", h));

        // The timeline: time stamps, tracks, graph keyframes view, master row and their templates.
        Transform t = Node("Timeline", null).transform;
        time = Add<TimeStampView>(t);
        tracks = Add<AnimationTracksView>(t);
        scroll = Add<ScrollRect>(t);
        Add<ScrollListMatcherOrchestrator>(t);
        box = Add<UIBoxSelection>(t);
        graph = Add<AnimationKeyframesView_Graph>(t);
        (graph.transform as RectTransform).sizeDelta = new Vector2(1000f, 240f);
        // A fresh node's Transform is not a RectTransform, so Add adds one; this node becomes the
        // keyframe spawn parent, the container and the parent of the templates.
        content = Add<RectTransform>(graph.transform);
        master = Add<AnimationMasterKeyframesView>(t);
        Add<KeyframeDragHandler>(t);
        panel = Add<AnimationPanel>(t);
        // One pool of name/value pairs is offered to every behaviour under the timeline, and each
        // takes only the fields it declares. So scroll fills both scrollRect and leader, and
        // content fills both keyframeSpawnParent and container.
        object[] timelineFields =
        {
            "renderMovementOnly", renderMovementOnly, "scrollRect", scroll, "leader", scroll, "timeStampView", time, "tracksView", tracks,
            "colors", Add<AnimationTrackColors>(t), "trackColors", new List<TrackColors> { new TrackColors { primary = Color.red }, new TrackColors { primary = Color.green } },
            "keyframeSpawnParent", content, "container", content, "boxSelection", box, "box", Add<RectTransform>(t), "graphView", graph,
            "masterKeyframesView", master, "keyframesViews", new List<AnimationKeyframesView> { graph }, "maskAnchor", maskAnchor = Add<RectTransform>(t),
            "lineTemplate", lineTemplate = Template<UILineRenderer>(content), "handleLineTemplate", Template<UILineRenderer>(content),
            "handleTemplate", Template<KeyframeHandle>(content), "keyframeViewTemplate", Template<AnimationKeyframeView>(content),
            "keyframeViewTemplateTrigger", Template<AnimationKeyframeView>(content), "keyframeViewTemplateOnOff", Template<AnimationKeyframeViewOnOff>(content),
            "keyframeViewTemplateAudio", Template<AnimationKeyframeViewAudio>(content), "keyframeTemplate", Template<AnimationMasterKeyframeView>(t).gameObject,
            "selectedSprite", selected, "unselectedSprite", unselected, "offSelectedSprite", offSelected, "offUnselectedSprite", offUnselected,
            "errorableSprite", errorable, "solidSprite", solid, "validColor", Color.white, "invalidColor", Color.black,
            "startSizeY", 20f, "expandedSizeY", 60f,
        };
        // Passing true includes inactive objects, so the disabled templates get the same fields;
        // behaviours that declare none of these names are left as they were.
        foreach (MonoBehaviour behaviour in t.gameObject.GetComponentsInChildren<MonoBehaviour>(true))
        {
            Wire(behaviour, timelineFields);
        }
    }

    public void Dispose() => UnityEngine.Object.Destroy(root);

    /// <summary>
    /// Sets serialized fields as the scene does (name, value, name, value...), skipping those the target lacks;
    /// an object still named after its type takes the name of the field it fills.
    /// </summary>
    public static void Wire(object target, params object[] pairs)
    {
        // Pairs must alternate name and value; with an odd count the last name has no value, and
        // reading it throws.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            // Walking base types with DeclaredOnly finds private fields declared in base classes,
            // which GetField on the derived type alone does not return; a name declared at several
            // levels is set at each.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                // A name that no type in the chain declares is skipped; a value of the wrong type
                // makes SetValue throw.
                type.GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, pairs[i + 1]);
            }
            // The rename does not depend on a field being found, and it only changes a name still
            // equal to the type name. So the first pair naming a component wins: in the timeline
            // pool, scroll becomes "scrollRect", not "leader".
            if (pairs[i + 1] is Component component && component.name == component.GetType().Name)
            {
                component.name = (string)pairs[i];
            }
        }
    }

    public GameObject Node(string name, Transform parent)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent ?? root.transform, false);
        return node;
    }

    /// <summary>
    /// A child object with a T; keyframe views and the master row and its markers also get their own images,
    /// canvas group and waveform.
    /// </summary>
    T Add<T>(Transform parent, params object[] pairs) where T : Component
    {
        GameObject node = Node(typeof(T).Name, parent);
        // A transform type cannot be added twice, so when the node's transform already is a T it
        // is returned; for RectTransform the cast yields null on a fresh node and AddComponent
        // replaces the Transform.
        T component = node.transform as T ?? node.AddComponent<T>();
        // keyframeImage and selectedImageAlt get the same Image, since GetComponent returns the
        // one just added. cullCanvasGroup and canvasGroup likewise share one CanvasGroup, and the
        // colorize list holds one Image on a child node.
        if (component is AnimationKeyframeView or AnimationMasterKeyframeView or AnimationMasterKeyframesView)
        {
            Wire(component, "keyframeImage", node.AddComponent<Image>(), "selectedImageAlt", node.GetComponent<Image>(),
                "trackColorizeImages", new List<Image> { Add<Image>(node.transform) }, "cullCanvasGroup", node.AddComponent<CanvasGroup>(),
                "canvasGroup", node.GetComponent<CanvasGroup>(), "waveformImageView", node.AddComponent<WaveformImageView>());
        }
        // Caller pairs come after the keyframe wiring, so they override any field it set.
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

    /// <summary>
    /// One child node per state name, in the given order, becomes the stateObjects list; with no
    /// states the list is empty.
    /// </summary>
    public TransitionableObject Transition(Transform parent, params string[] states)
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
}
