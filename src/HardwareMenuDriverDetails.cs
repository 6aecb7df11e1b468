/*
 * Edits the settings of one selected driver: its name, live state and live-on-launch flag, its
 * communication type, and either serial options (baud rate, exact path or search query) or network
 * options (animation strategy, sample rate, port). A status line explains the driver's connection
 * state. Configure binds each input field to getters and setters on the controller's metadata and,
 * for undoable fields, to command-state factories, then shows only the serial or the network
 * objects. A selection event does not rebuild at once: it pauses two input fields, sets
 * shouldRefresh and plays an animation whose "refresh" event calls Configure again. Status events
 * refresh the status line and live toggle. Undo-stack events reload the widgets the undo touched
 * and move the selection after a driver is created or deleted.
 */
using Bottango.Scripts.UI;
using BotTangoSerial;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Events;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class HardwareMenuDriverDetails : MonoBehaviour, IEventResponder, IAnimationEventResponder_Event
{
    [SerializeField] StudioStringInputField nameInputField;
    [SerializeField] JalveVioToggle liveToggle;
    [SerializeField] TextMeshProUGUI liveStatusText;

    [SerializeField] JalveVioToggle driverLiveOnLaunchToggle;
    [SerializeField] TMP_Dropdown communicationTypeDropdown;

    [SerializeField] StudioIntInputField baudRateInputField;
    [SerializeField] TextMeshProUGUI versionText;

    [SerializeField] TextMeshProUGUI versionTextNetwork;

    [SerializeField] TMP_Dropdown connectionTypeDropdown;
    [SerializeField] GameObject manualConnectParent;
    [SerializeField] GameObject searchConnectParent;

    [SerializeField] TextMeshProUGUI searchDescriptionText;
    [SerializeField] StudioStringInputField queryInput;

    [SerializeField] TextMeshProUGUI selectPortButtonText;
    [SerializeField] TextMeshProUGUI lastPortText;

    [SerializeField] ControllerStatusIndicator statusIndicator;
    [SerializeField] TextMeshProUGUI statusText;

    [SerializeField] Animation refreshAnimation;

    [SerializeField] TMP_Dropdown networkedAnimationStrategyDropdown;

    [SerializeField] StudioIntInputField networkPort;

    [SerializeField] StudioIntInputField sampleRateInputField;

    [SerializeField] List<GameObject> serialOnlyObjects;
    [SerializeField] List<GameObject> networkOnlyObjects;

    /// <summary>
    /// Set when a rebuild is owed. It is set on a selection change, which the refresh animation
    /// event fulfils, and on disable, which OnEnable fulfils by reconfiguring.
    /// </summary>
    bool shouldRefresh = false;

    /// <summary>
    /// The metadata is looked up once per selection, and every handler and field lambda reads and
    /// writes it directly.
    /// </summary>
    SerialController selectedController;
    SerialControllerMetaData selectedMetaData;

    public void Configure(SerialController selectedController)
    {
        // A null controller, as when OnEnable runs before any driver was chosen, falls back to the
        // default controller.
        if(selectedController == null)
        {
            selectedController = SerialCommsManager.Instance.GetDefaultController();
        }

        this.selectedController = selectedController;
        this.selectedMetaData = SerialCommsManager.Instance.controllerMetaData[selectedController];

        nameInputField.Clear();

        // The getter and setter use the field selectedMetaData, which a selection event replaces
        // before the delayed Configure runs (the field is paused meanwhile). The command-state
        // factory captures the parameter selectedController, which is fixed for this call.
        nameInputField.Configure(
            () => { return selectedMetaData.Name; },
            (x) => { selectedMetaData.Name = x; },
            () => { return new SerialControllerNameChangedCommandState(selectedController); },
            (x, s) => { (x as SerialControllerNameChangedCommandState).newName = s; }
            );
        // Clear() above dropped the handler of the driver shown before, so only this one runs.
        nameInputField.OnFocusEnd += () =>
        {
            // List rows update their label from this event, and it is sent when editing ends
            // rather than on each change.
            EventsManager.Instance.SendEvent(new UIEvent_ControllerNameChanged(selectedController, selectedMetaData.Name));
        };

        liveToggle.SetState(!selectedMetaData.Disabled, false);
        liveStatusText.text = selectedMetaData.Disabled ? "OFF" : "ON";

        driverLiveOnLaunchToggle.SetState(selectedMetaData.LiveOnLaunch, false);

        // Any other communication type leaves the serial-only and network-only objects as they
        // were.
        if (selectedMetaData.communicationType == SerialCommunicationType.Serial)
        {
            ConfigureForSerial();
        }
        else if (selectedMetaData.communicationType == SerialCommunicationType.NetworkedSockets)
        {
            ConfigureForNetwork();
        }

        statusIndicator.Configure(selectedController);

        UpdateStatusText();
    }

    /// <summary>
    /// Dropdown index 0 means serial and 1 means network, the same mapping
    /// HandleCommuncationTypeDropdownChanged uses.
    /// </summary>
    void ConfigureForSerial()
    {
        foreach (GameObject go in networkOnlyObjects)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in serialOnlyObjects)
        {
            go.SetActive(true);
        }

        // Setting the value without notify keeps the dropdown's own change callback from firing
        // during setup.
        communicationTypeDropdown.SetValueWithoutNotify(0);

        baudRateInputField.Clear();
        baudRateInputField.Configure(
            () => { return selectedMetaData.BaudRate; },
            (x) => { selectedMetaData.BaudRate = x; },
            () => { return new ControllerBaudRateChangedComandState(selectedController); },
            (x, i) => { (x as ControllerBaudRateChangedComandState).newRate = i; }
            );
        
        // Finishing a baud-rate edit stops the controller; it is not restarted here.
        baudRateInputField.OnFocusEnd += () =>
        {
            SerialCommsManager.Instance.StopController(selectedController);
        };

        versionText.text = SerialController.RequiredDriverVersion;

        // Index 1 is an exact port path and index 0 a name search, the mapping
        // HandleConnectionTypeDropdownChanged also uses.
        connectionTypeDropdown.SetValueWithoutNotify(selectedMetaData.UseExactPath ? 1 : 0);

        manualConnectParent.SetActive(selectedMetaData.UseExactPath);
        searchConnectParent.SetActive(!selectedMetaData.UseExactPath);

        queryInput.Clear();
        queryInput.Configure(
            () => { return selectedMetaData.SearchQuery; },
            (x) =>
            {
                // While the query is being edited, the driver is paused, and the description is
                // only rebuilt when the text actually changed; OnFocusEnd unpauses it and stops
                // the controller.
                selectedMetaData.Paused = true;
                if (selectedMetaData.SearchQuery != x)
                {
                    selectedMetaData.SearchQuery = x;
                    UpdateSearchDescriptionText();
                }
            },
            () => { return new ControllerSearchQueryChangedCommandState(selectedController); },
            (x, s) => { (x as ControllerSearchQueryChangedCommandState).newQuery = s; }
            );
        queryInput.OnFocusEnd += () =>
        {
            selectedMetaData.Paused = false;
            SerialCommsManager.Instance.StopController(selectedController);
        };

        UpdateSearchDescriptionText();
        // Status events refresh this label later from the same metadata.
        lastPortText.text = selectedMetaData.LastSuccessfulPort;
    }

    /// <summary>
    /// Mirror of ConfigureForSerial for network drivers. The sample-rate and port fields get a
    /// factory that returns null and a callback that does nothing, so no command state is built for
    /// their edits.
    /// </summary>
    void ConfigureForNetwork()
    {
        foreach (GameObject go in networkOnlyObjects)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in serialOnlyObjects)
        {
            go.SetActive(false);
        }

        communicationTypeDropdown.SetValueWithoutNotify(1);

        // Index 0 is Sampled and 1 is any other strategy;
        // HandleNetworkAnimationStrategyDropdownChanged maps 1 back to Curves.
        networkedAnimationStrategyDropdown.SetValueWithoutNotify((selectedMetaData.networkedAnimationStrategy == NetworkedAnimationStrategy.Sampled) ? 0 : 1);
        sampleRateInputField.Clear();
        sampleRateInputField.Configure(
            () => { return selectedMetaData.networkedSampleRate; },
            (x) => { selectedMetaData.networkedSampleRate = x; },
            () => { return null; },
            (cs, x) => { }
            );

        networkPort.Clear();
        networkPort.Configure(
            () => { return selectedMetaData.networkPort; },
            (x) => { selectedMetaData.networkPort = x; },
            () => { return null; },
            (cs, x) => { }
            );
        versionTextNetwork.text = SerialController.RequiredDriverVersion;
    }

    private void Awake()
    {
        EventsManager.Instance.RegisterResponder(this, true);
    }

    private void OnDisable()
    {
        shouldRefresh = true;
    }

    private void OnEnable()
    {
        // Reconfigures with the current selection on every enable. Clearing the flag means a later
        // refresh animation event does not rebuild again.
        Configure(selectedController);
        shouldRefresh = false;
    }

    private void OnDestroy()
    {
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.RegisterResponder(this, false);
        }
    }


    public void HandleLiveToggle(bool isOn)
    {
        SerialCommsManager.Instance.SetControllerLive(this.selectedController, isOn);
        // The label is read back from Disabled after SetControllerLive rather than from isOn, so
        // it shows what the manager set.
        liveStatusText.text = selectedMetaData.Disabled ? "OFF" : "ON";
    }

    public void HandleDriverLiveOnLaunch(bool value)
    {
        // The command state is built before metadata changes and is given newValue afterwards;
        // HandleConnectionTypeDropdownChanged follows the same order.
        ControllerLiveOnLaunchChangedCommandState commandState = new ControllerLiveOnLaunchChangedCommandState(selectedController);

        selectedMetaData.LiveOnLaunch = value;
        commandState.newValue = value;

        StudioUndo.Instance.RegisterCommandState(commandState);
    }

    public void HandleCommuncationTypeDropdownChanged(int dropdownValue)
    {
        // The driver is taken offline before its transport changes and is not turned back on here;
        // values other than 0 and 1 still leave it offline.
        SerialCommsManager.Instance.SetControllerLive(selectedController, false);
        switch (dropdownValue)
        {
            case 0:
                selectedMetaData.communicationType = SerialCommunicationType.Serial;
                ConfigureForSerial();
                break;

            case 1:
                selectedMetaData.communicationType = SerialCommunicationType.NetworkedSockets;
                ConfigureForNetwork();
                break;
        }
    }

    public void HandleNetworkAnimationStrategyDropdownChanged(int dropdownValue)
    {
        // Values other than 0 and 1 leave the strategy unchanged.
        switch (dropdownValue)
        {
            case 0:
                selectedMetaData.networkedAnimationStrategy = NetworkedAnimationStrategy.Sampled;
                break;

            case 1:
                selectedMetaData.networkedAnimationStrategy = NetworkedAnimationStrategy.Curves;
                break;
        }
    }

    public void HandleConnectionTypeDropdownChanged(int dropdownValue)
    {
        // Choosing the mode already in use returns before any stop, reopen or undo record.
        // Example: with UseExactPath true, value 1 returns and value 0 switches to search.
        if ((dropdownValue == 1 && selectedMetaData.UseExactPath) ||
        (dropdownValue == 0 && !selectedMetaData.UseExactPath))
        {
            return;
        }

        ControllerSearchTypeChangedCommandState commandState = new ControllerSearchTypeChangedCommandState(selectedController);
        selectedMetaData.UseExactPath = dropdownValue == 1;
        if (dropdownValue == 0)
        {
            // Switching to search clears the stored exact path, while switching to exact keeps
            // whatever path was stored.
            selectedMetaData.SearchExactPath = "";
        }

        // Order: stop the controller, switch panels, attempt an open with the new mode, then
        // refresh the status text from the resulting metadata.
        SerialCommsManager.Instance.StopController(selectedController);
        manualConnectParent.SetActive(selectedMetaData.UseExactPath);
        searchConnectParent.SetActive(!selectedMetaData.UseExactPath);

        SerialCommsManager.Instance.AttemptOpenSerialController(selectedController);

        UpdateStatusText();

        commandState.newUseExact = dropdownValue == 1;
        StudioUndo.Instance.RegisterCommandState(commandState);
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_ControllerStatusChanged controllerStatusEvent)
        {
            // Status events for other drivers are ignored.
            if (controllerStatusEvent.serialController != selectedController) return;
            UpdateStatusText();
            lastPortText.text = selectedMetaData.LastSuccessfulPort;
            // Disabled can change without this toggle being used, so the toggle and its label are
            // reloaded from metadata.
            liveToggle.SetState(!selectedMetaData.Disabled, true);
            liveStatusText.text = selectedMetaData.Disabled ? "OFF" : "ON";
        }
        else if (baseEvent is UIEvent_ControllerSelected uIEvent_ControllerSelected)
        {
            // A repeated selection is ignored. Otherwise the state switches at once, but the
            // widgets are rebuilt later in OnAnimationEvent, and the name and baud-rate fields are
            // paused because their lambdas already point at the new metadata.
            if (selectedController == uIEvent_ControllerSelected.controller) return;
            selectedController = uIEvent_ControllerSelected.controller;
            selectedMetaData = SerialCommsManager.Instance.controllerMetaData[selectedController];
            nameInputField.paused = true;
            baudRateInputField.paused = true;
            this.shouldRefresh = true;
            refreshAnimation.Play();
        }
        else if (baseEvent is UIEvent_UndoStackChanged undoStackChanged)
        {
            // On every change, undo (Revert) and redo (Apply) included, the widgets are reloaded from
            // metadata, because the undo system changed the values behind the UI.
            if (undoStackChanged.commandState is ControllerLiveOnLaunchChangedCommandState)
            {
                driverLiveOnLaunchToggle.SetState(selectedMetaData.LiveOnLaunch, true);
            }

            if (undoStackChanged.commandState is ControllerSearchQueryChangedCommandState)
            {
                UpdateSearchDescriptionText();
            }

            if (undoStackChanged.commandState is ControllerSearchTypeChangedCommandState)
            {
                manualConnectParent.SetActive(selectedMetaData.UseExactPath);
                searchConnectParent.SetActive(!selectedMetaData.UseExactPath);
                connectionTypeDropdown.SetValueWithoutNotify(selectedMetaData.UseExactPath ? 1 : 0);
            }

            // Redo of a creation selects the created driver and undo falls back to the default
            // one. Deletion is the reverse: redo selects the default driver and undo reselects the
            // restored one.
            if (undoStackChanged.commandState is ControllerCreatedCommandState)
            {
                if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Apply)
                {
                    EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected((undoStackChanged.commandState as ControllerCreatedCommandState).controller));
                }
                else if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Revert)
                {
                    EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(SerialCommsManager.Instance.GetDefaultController()));
                }
            }
            else if (undoStackChanged.commandState is ControllerDeletedCommandState)
            {
                if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Apply)
                {
                    EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(
                        SerialCommsManager.Instance.GetDefaultController()));
                }
                else if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Revert)
                {
                    EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(
                        (undoStackChanged.commandState as ControllerDeletedCommandState).controller));
                }
            }
        }
    }

    void UpdateSearchDescriptionText()
    {
        // Rebuilt from SearchQuery on setup, on query edits that change the text, and on undo or
        // redo of a query change.
        searchDescriptionText.text = "While live but disconnected, this driver will search for a port to connect to that <u><b><i>contains</b></i></U> the text '" + selectedMetaData.SearchQuery + "' in its name.";
    }

    void UpdateStatusText()
    {
        // Maps each connection status to a sentence, filling in the path, query, port, version or
        // error text from metadata; a status with no case leaves the previous text. Example:
        // NoPort with UseExactPath true names the exact path, otherwise it names the search query.
        switch (selectedMetaData.Status)
        {
            case SerialControllerStatus.NoPort:
                if (selectedMetaData.UseExactPath)
                {
                    statusText.text = "      Could not find a port with the path: " + selectedMetaData.SearchExactPath + ".";
                }
                else
                {
                    statusText.text = "      No available ports contain the query: " + selectedMetaData.SearchQuery + ".";
                }

                break;
            case SerialControllerStatus.MasterNotLive:
                statusText.text = "      Master is not live. All drivers are disabled until master is turned back on.";
                break;
            case SerialControllerStatus.ControllerNotLive:
                statusText.text = "      Not Live. Toggle the \"Driver Live\" option to enable this driver.";
                break;
            case SerialControllerStatus.BadExactPort:
                statusText.text = "      Select a port to connect to.";
                break;
            case SerialControllerStatus.CollidedController:
                statusText.text = "      This driver attempted to connect to a port already in use by another driver.";
                break;
            case SerialControllerStatus.CollidedQuery:
                statusText.text = "      This driver's search query would result in multiple drivers attempting to connect to the same port. Please make your port name query more specific.";
                break;
            case SerialControllerStatus.EmptyQuery:
                statusText.text = "      Input a query to serach for a matching port.";
                break;
            case SerialControllerStatus.MultipleQueryHits:
                // Shows whichever of the exact path or the search query the driver is set to use.
                statusText.text = "      There are multiple possible ports for the query: " + (selectedMetaData.UseExactPath ? selectedMetaData.SearchExactPath : selectedMetaData.SearchQuery) + ". Please create a more specific query.";
                break;
            case SerialControllerStatus.WaitingForHandshake:
                statusText.text = "      Port" + selectedMetaData.LastOpenedPort + " was opened, waiting to recieve handshake back from driver...";
                break;
            case SerialControllerStatus.WaitingForNetworkConnection:
                statusText.text = "      Port" + selectedMetaData.LastOpenedPort + " was opened, waiting to recieve a network connection request.";
                break;
            case SerialControllerStatus.NotAcceptingCommands:
                statusText.text = "      This driver is set to playback baked animations in code, and will ignore ALL incoming commands from Bottango. You can still watch the log, but you cannot send any commands to the driver such as register an effector, play an animation, or stop.";
                break;
            case SerialControllerStatus.Resetting:
                statusText.text = "      The device reset. Attempting to re-open communication.";
                break;
            case SerialControllerStatus.HandshakeTimedOut:
                statusText.text = "      Port " + selectedMetaData.LastOpenedPort + " was opened, but could not connect. This is most likely due to Bottango driver code not running on the hardware connected to this port. Included in the downloaded Bottango folder is provided Arduino compatible code. Make sure to install the provided code onto your hardware controller (Arduino, etc.)! There are also instructions on how to install the code in that same folder.";
                break;
            case SerialControllerStatus.BadVersion:
                statusText.text = "      Port " + selectedMetaData.LastOpenedPort + " was opened, and handshake attempted, but driver has the wrong version. Version required: " +
                    "0.5.0b. Version recieved: " + selectedMetaData.DriverVersion + ". Have you uploaded the lastest version of the driver software to your hardware driver?";
                break;
            case SerialControllerStatus.Connected:
                statusText.text = "      Success! Port " + selectedMetaData.LastSuccessfulPort + " was opened, and handshake established with driver version " + selectedMetaData.DriverVersion + ".";
                break;
            case SerialControllerStatus.CantOpenPort:
                statusText.text = "      Unable to open port " + selectedMetaData.LastOpenedPort + ": " + selectedMetaData.errorString + ".";
                break;
            case SerialControllerStatus.PortIsBusy:
                statusText.text = "      Unable to open port " + selectedMetaData.LastOpenedPort + ": the port is busy. Make sure you don't have any other instances of Bottango open, or other serial applications like a serial monitor. You can also try unplugging and replugging in your device.";
                break;
            case SerialControllerStatus.CommandUndelivered:
                statusText.text = "      Set not live due to unable to deliver command, with error: " + selectedMetaData.errorString + ".";
                break;
            case SerialControllerStatus.PortStillClosing:
                statusText.text = "      waiting on port to close: " + selectedMetaData.LastOpenedPort;
                break;
            case SerialControllerStatus.MiscError:
                statusText.text = "      Set not live due to error: " + selectedMetaData.errorString + ".";
                break;
        }
    }

    /// <summary>
    /// True between starting a port indication and either its callback or a cancel; the same button
    /// switches between the two.
    /// </summary>
    bool indicationInProgress = false;
    public void HandleManualSelect()
    {
        if (!indicationInProgress)
        {
            // The exact path is cleared and the controller stopped before the indication begins.
            selectedMetaData.SearchExactPath = "";
            SerialCommsManager.Instance.StopController(selectedController);
            selectPortButtonText.text = "Cancel";

            // The callback receives the chosen port name, ends the indication, stores the name as
            // the exact path and resets the button; it does not reopen the controller or register
            // an undo record.
            EventsManager.Instance.SendEvent(new UIEvent_PortIndicationBegun((portName) =>
            {
                EventsManager.Instance.SendEvent(new UIEvent_PortIndicationEnd());
                selectedMetaData.SearchExactPath = portName;
                selectPortButtonText.text = "Select Port";
                indicationInProgress = false;
            }));

            indicationInProgress = true;
        }
        else
        {
            // Cancelling ends the indication without setting a path, so the path cleared at the
            // start stays empty.
            EventsManager.Instance.SendEvent(new UIEvent_PortIndicationEnd());
            selectPortButtonText.text = "Select Port";
            indicationInProgress = false;
        }
    }

    public void OnAnimationEvent(Animation animation, string clip, string animationEvent)
    {
        // Rebuilds only on the "refresh" event and only if a selection change asked for it, then
        // unpauses the fields that HandleEvent paused.
        if (animationEvent == "refresh" && shouldRefresh)
        {
            Configure(selectedController);
            nameInputField.paused = false;
            baudRateInputField.paused = false;
            shouldRefresh = false;
        }
    }

    public void HandleDelete()
    {
        // Deletion needs at least two drivers; with only one, an informational modal is shown
        // instead.
        if (SerialCommsManager.Instance.GetAllControllers().Count > 1)
        {
            GenericModalData modalData = new GenericModalData(
                "Delete Driver?", "Are you sure you want to delete this driver? All associated motors will be assigned to the default driver.",
                new(() =>
                {
                    // Read when the user confirms, not when the modal opens. The index and
                    // metadata are taken before DeleteController, while the controller is still
                    // listed, and they go into the undo record with the orphaned effectors.
                    SerialController controller = selectedController;
                    int controllerIndex = SerialCommsManager.Instance.GetAllControllers().IndexOf(controller);
                    SerialControllerMetaData metaData = SerialCommsManager.Instance.controllerMetaData[controller];

                    List<IHardwareEffector> orphanedEffectors =
                    SerialCommsManager.Instance.DeleteController(controller);

                    // Selection moves to the default driver before the undo record is registered.
                    EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(SerialCommsManager.Instance.GetDefaultController()));

                    ControllerDeletedCommandState commandState = new ControllerDeletedCommandState(
                        controller,
                        controllerIndex,
                        metaData,
                        orphanedEffectors
                        );
                    StudioUndo.Instance.RegisterCommandState(commandState);

                }));
            EventsManager.Instance.SendEvent(new UIEvent_ShowGenericModal(modalData));
        }
        else
        {
            GenericModalData modalData = new();
            modalData.titleText = "Only Driver";
            modalData.bodyText = "This driver cannot be deleted because you must always have at least one driver.";
            modalData.buttonType = GenericModalData.ButtonType.OneButton;
            modalData.showClose = true;
            modalData.buttonOneText = "OK";
            EventsManager.Instance.SendEvent(new UIEvent_ShowGenericModal(modalData));
        }

    }

}
