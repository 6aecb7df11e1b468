/*
 * Drives one row in the list of drivers, showing a controller's name, its status indicator and a
 * selected or unselected look. The row stays in step through global events: it registers in Awake
 * and unregisters in OnDestroy, and in between it reacts to name changes, selection broadcasts,
 * and undo or redo of name changes. A click does not mark the row itself. It broadcasts a
 * selection event instead, so every row, including this one, updates through HandleEvent.
 */
using BotTangoSerial;
using TMPro;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class HardwareMenuDriverCell : MonoBehaviour, IEventResponder
{
    public TransitionableObject selectedTransition;
    public TextMeshProUGUI controllerName;
    public ControllerStatusIndicator controllerStatusIndicator;

    /// <summary>
    /// Mirrors the transition state, so HandleEvent only starts a transition when the look actually
    /// has to change.
    /// </summary>
    private bool selected = false;

    private SerialController serialController;

    private void Awake()
    {
        EventsManager.Instance.RegisterResponder(this, true);
    }

    private void OnEnable()
    {
        controllerStatusIndicator.Refresh();
    }

    private void OnDestroy()
    {
        // The events manager instance can be null during teardown, so unregistering is skipped
        // then.
        if(EventsManager.Instance != null)
        {
            EventsManager.Instance.RegisterResponder(this, false);
        }
    }

    public void Configure(SerialController controller)
    {
        serialController = controller;

        // The name is read from the manager's metadata for this controller, so the controller must
        // already have an entry in that map.
        controllerName.text = SerialCommsManager.Instance.controllerMetaData[serialController].Name;
        controllerStatusIndicator.Configure(controller);

        // Every newly assigned controller starts unselected, and the flag is kept equal to the
        // transition state.
        selectedTransition.TransitionTo("unselected", false);
        selected = false;
    }



    public void HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_ControllerNameChanged controllerNameChangedEvent)
        {
            if(controllerNameChangedEvent.controller == serialController)
            {
                controllerName.text = controllerNameChangedEvent.Name;
            }
        }
        else if (baseEvent is UIEvent_ControllerSelected uiControllerSelectedEvent)
        {
            // Example: with rows A and B and A selected, selecting B turns B on and A off;
            // selecting B again changes neither row.
            if (uiControllerSelectedEvent.controller == serialController && !selected)
            {
                SetSelected(true);
            }
            else if (uiControllerSelectedEvent.controller != serialController && selected)
            {
                SetSelected(false);
            }
        }
        else if (baseEvent is UIEvent_UndoStackChanged undoStackChanged)
        {
            // Only name-change records for this row's controller matter; Revert shows the recorded
            // old name and Apply the new one.
            if (undoStackChanged.commandState is SerialControllerNameChangedCommandState &&
                (undoStackChanged.commandState as SerialControllerNameChangedCommandState).controller == serialController)
            {
                if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Apply)
                {
                    controllerName.text = (undoStackChanged.commandState as SerialControllerNameChangedCommandState).newName;
                }
                else if (undoStackChanged.stackChangeType == UIEvent_UndoStackChanged.StackChangeType.Revert)
                {
                    controllerName.text = (undoStackChanged.commandState as SerialControllerNameChangedCommandState).oldName;
                }
            }
        }   

    }

    public void HandleClick()
    {
        // If no selection has been sent yet, the default controller counts as selected, so
        // clicking its row does nothing and any other row sends a selection. Once a selection
        // exists, only a click on a different controller sends a new one.
        UIEvent_ControllerSelected uiControllerSelectedEvent = EventsManager.Instance.GetLastSentEvent<UIEvent_ControllerSelected>();
        if (uiControllerSelectedEvent != null)
        {
            if(uiControllerSelectedEvent.controller != serialController)
            {
                EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(serialController));
            }
        }
        else if(serialController != SerialCommsManager.Instance.GetDefaultController())
        {
            EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(serialController));
        }
    }

    public void SetSelected(bool shouldBeSelected)
    {
        if (shouldBeSelected)
        {
            selectedTransition.TransitionTo("selected");
            selected = true;
        }
        else
        {
            selectedTransition.TransitionTo("unselected");
            selected = false;
        }
    }
}
